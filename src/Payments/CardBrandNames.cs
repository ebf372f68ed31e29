namespace Pos.Domain.Payments;

/// <summary>The spellings of card brands that the accounting splits know.</summary>
public static class CardBrandNames
{
    private static readonly string[] Known = ["Dankort", "Visa/Dankort", "American Express", "MobilePay"];

    /// <summary>
    /// A known brand in its own spelling, matched trimmed and ignoring case ("Amex" is American
    /// Express); any other brand comes back trimmed, and null or blank gives "".
    /// </summary>
    public static string Normalize(string? brand)
    {
        var trimmed = brand?.Trim() ?? "";
        if (trimmed.Equals("Amex", StringComparison.OrdinalIgnoreCase)) return "American Express";
        return Known.FirstOrDefault(k => k.Equals(trimmed, StringComparison.OrdinalIgnoreCase)) ?? trimmed;
    }
}
