namespace Pos.Domain.Branches;

/// <summary>The feature keys a tenant can have, in their canonical order.</summary>
public static class Features
{
    public static readonly IReadOnlyList<string> All =
        ["orders", "tags", "customerAccounts", "quickKeys", "anonymousSale", "barcodeFirst", "appointments"];

    public static bool IsKnown(string key) => All.Contains(key);

    /// <summary>Every feature, without "appointments" when booking is off.</summary>
    public static IReadOnlyList<string> AvailableFor(bool booking) =>
        booking ? All : All.Where(f => f != "appointments").ToList();
}
