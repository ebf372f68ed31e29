using Pos.Domain.Payments;

namespace Pos.Domain.Accounting;

/// <summary>Vælger kontoen for en kort- eller MobilePay-betaling ud fra kortnetmærket. Mangler den specifikke konto,
/// bogføres mod den fælles kortkonto henholdsvis MobilePay-kontoen.</summary>
public static class CardAccountRouting
{
    /// <summary>Mærkerne med hver sin konto; alle mærker, der ikke hører til de øvrige, går til "Andre kort".</summary>
    public static readonly IReadOnlyList<Split> CardSplits =
    [
        new("MobilePay via terminal", static (b) => b == "MobilePay", static (m) => m.MobilePayTerminalAccount),
        new("Dankort", static (b) => b is "Dankort" or "Visa/Dankort", static (m) => m.DankortAccount),
        new("American Express", static (b) => b == "American Express", static (m) => m.AmexAccount),
        new("Andre kort", static (b) => !(b is "MobilePay" or "Dankort" or "Visa/Dankort" or "American Express"), static (m) => m.OtherCardAccount),
    ];

    /// <summary>Et mærke med etiket, genkendelse og konto.</summary>
    public sealed record Split(string Label, Func<string, bool> Matches, Func<AccountingMapping, int?> Account);

    /// <summary>Kontoen for kortnetmærket på kvitteringen, med etiket ("Dankort", "American Express", "Andre kort").
    /// Uden en sat konto for mærket bogføres mod <see cref="AccountingMapping.CardAccount" />.</summary>
    public static (int? Account, string Label, string Message) Card(AccountingMapping map, string? brand)
    {
        // Matching runs on the normalized brand, so the split predicates only need to know the
        // normalized spellings.
        var clean = CardBrandNames.Normalize(brand);
        // The first split whose predicate matches and whose account is set wins; the predicates
        // don't overlap, so at most one can match.
        foreach (var split in CardSplits)
            if (split.Matches(clean))
            {
                var account = split.Account(map);
                // A matching brand with no account, or an account of 0 or less, skips the brand
                // and falls through to the shared card account, which can itself be null.
                if (account is > 0)
                    return (account.Value, split.Label, split.Label);
            }
        // Also reached when no split matches at all.
        return (map.CardAccount, AccountingMapping.Labels.Card, AccountingMapping.Labels.Card);
    }

    /// <summary>Kontoen for en MobilePay-betaling og kontoens navn. Via terminal bruges
    /// <see cref="AccountingMapping.MobilePayTerminalAccount" />, hvis den er sat; ellers <see cref="AccountingMapping.MobilePayAccount" />.</summary>
    public static (int? Account, string Label, string Message) MobilePay(AccountingMapping map, bool viaTerminal)
    {
        // Without terminal, or with the terminal account unset or not positive, this falls back to
        // MobilePayAccount, which may be null.
        return viaTerminal && map.MobilePayTerminalAccount is > 0
            ? (map.MobilePayTerminalAccount, AccountingMapping.Labels.MobilePayTerminal, AccountingMapping.Labels.MobilePayTerminal)
            : (map.MobilePayAccount, AccountingMapping.Labels.MobilePay, AccountingMapping.Labels.MobilePay);
    }
}
