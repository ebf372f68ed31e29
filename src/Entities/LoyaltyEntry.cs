namespace Pos.Domain.Entities;

/// <summary>
/// One movement on a customer's loyalty balance for one programme, following the same
/// append-only discipline as the gift card entries: every movement carries its own TransId
/// so a running balance can pin itself to the real sale that produced it.
///
/// Balance is DERIVED, never stored separately — a stored running total is exactly the
/// drift-prone mutable counter an append-only log exists to replace.
/// </summary>
public class LoyaltyEntry : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid ProgramId { get; set; }

    /// <summary>
    /// The +/- in loyalty units: positive for <c>earn</c>, negative for <c>redeem</c> — the sign
    /// encodes direction; there is no separate debit/credit type.
    /// </summary>
    public long Units { get; set; }

    /// <summary>The amount the units were computed from, audit-only; never summed into a
    /// displayed balance (Units alone is what the screen shows).</summary>
    public long BasisOre { get; set; }

    public string Kind { get; set; } = LoyaltyEntryKinds.Earn;

    /// <summary>For an earn from a sale, the sale's own TransId; for a redeem, the redeeming line's
    /// own TransId.</summary>
    public string? TransId { get; set; }

    public string? RegisterId { get; set; }
    public Guid? ShopId { get; set; }
    public string? EmpId { get; set; }

    /// <summary>For an <c>adjust</c> entry, the human reason ("velkomst-pakke", "korrektion"…).</summary>
    public string? Reason { get; set; }

    public DateTime At { get; set; } = DateTime.UtcNow;

    public string Source { get; set; } = "kasse";
}

/// <summary>
/// <see cref="LoyaltyEntry.Kind"/>'s own fixed vocabulary.
/// </summary>
public static class LoyaltyEntryKinds
{
    /// <summary>Earned from a finished sale.</summary>
    public const string Earn = "earn";

    /// <summary>Used for a reward at the till.</summary>
    public const string Redeem = "redeem";

    /// <summary>A standalone compensating movement for a return.</summary>
    public const string Reverse = "reverse";

    /// <summary>Expired units.</summary>
    public const string Expire = "expire";

    /// <summary>A manager adjustment without a payment — a welcome bonus, a correction, ...</summary>
    public const string Adjust = "adjust";

    /// <summary>
    /// Only earn and redeem count as activity; reverse, expire and manual adjustments do not.
    /// </summary>
    public static bool IsActivity(string kind) => kind is Earn or Redeem;

    /// <summary>
    /// An unknown kind is shown verbatim; null shows as empty text.
    /// </summary>
    public static string Label(string kind) => kind switch
    {
        Earn => "Optjent",
        Redeem => "Indløst",
        Reverse => "Tilbageført (retur)",
        Expire => "Udløbet",
        Adjust => "Justeret",
        _ => kind ?? "",
    };

    /// <summary>
    /// The same five kinds as the constants above. Update both together.
    /// </summary>
    public static readonly IReadOnlyList<string> All = [Earn, Redeem, Reverse, Expire, Adjust];
}
