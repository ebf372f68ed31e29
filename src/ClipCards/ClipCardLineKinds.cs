namespace Pos.Domain.ClipCards;

/// <summary>
/// Linjetyper for klippekort-bilag: salg af et klippekort og indløsning af et klip.
/// </summary>
public static class ClipCardLineKinds
{
    public const string Sale = "clipCardSale";
    public const string Redeemed = "clipCardRedeemed";

    /// <summary>
    /// Ordinal comparison, so membership is exact and case-sensitive, matching the == checks below.
    /// </summary>
    public static readonly IReadOnlySet<string> All = new HashSet<string>(StringComparer.Ordinal)
    {
        Sale, Redeemed,
    };

    public static bool IsSale(string kind) => kind == Sale;
    public static bool IsRedeemed(string kind) => kind == Redeemed;
}
