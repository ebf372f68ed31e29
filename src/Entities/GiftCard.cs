using Pos.Domain.Diagnostics;

namespace Pos.Domain.Entities;

/// <summary>
/// A gift card actually handed over at the till — one of the things fiscal law
/// requires a report of: when each card was sold, when it was used, and when balance lapsed.
///
/// `Number` is the register's own checksum-valid 13-digit number (GiftCardNumber) — generated
/// on the POS register, not by a terminal.
/// </summary>
public class GiftCard : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    
    /// <summary>
    /// The card's number — a 13-digit checksum-valid number (GiftCardNumber), not a terminal
    /// identifier.
    /// </summary>
    public string Number { get; set; } = "";
    
    public Guid TypeId { get; set; }
    /// <summary>Denormalized, so a type's name is never lost.</summary>
    public string TypeName { get; set; } = "";
    /// <summary>Denormalized at SALE, never resolved by joining the live type —
    /// a later change to the type's purpose must not rewrite a card already handed out.</summary>
    public string Purpose { get; set; } = "single";
    /// <summary>Copied from the type at sale, for the same reason as <see cref="TypeName"/>.</summary>
    public int VatRate { get; set; } = 25;
    public Guid? ItemId { get; set; }

    /// <summary>The balance at sale — what the card was charged for. Immutable; the
    /// card's current balance is derived from this plus its entries
    /// (top-ups/redemptions), never stored separately.</summary>
    public long InitialOre { get; set; }

    /// <summary>TransId of the original sale's own gift card line.</summary>
    public string? SoldTransId { get; set; }

    public string? RegisterId { get; set; }
    public Guid? ShopId { get; set; }
    public string? EmpId { get; set; }
    public DateTime SoldAt { get; set; } = DateTime.UtcNow;

    /// <summary>Null = no expiry → always valid.</summary>
    public DateTime? ExpiresAt { get; set; }

    public DateTime? CancelledAt { get; set; }
    public string? CancelReason { get; set; }
}

/// <summary>
/// Entry kinds for the +/- detail trail (the field itself is
/// <see cref="GiftCardEntry.Kind"/>). <see cref="GiftCardEntryKinds.Label"/> renders the Danish
/// text the timeline displays next to each row.
/// </summary>
public static class GiftCardEntryKinds
{
    public const string Issue = "issue";
    public const string Redeem = "redeem";
    public const string Unredeem = "unredeem";
    public const string Return = "return";
    public const string Cancel = "cancel";

    public static readonly IReadOnlyList<string> All = [Issue, Redeem, Unredeem, Return, Cancel];

    /// <summary>
    /// An unknown kind is shown verbatim; null shows as empty text.
    /// </summary>
    public static string Label(string kind) => kind switch
    {
        Issue => "Solgt",
        Redeem => "Brugt",
        Unredeem => "Retur af varer (tilbage på kortet)",
        Return => "Kort returneret",
        Cancel => "Annulleret",
        _ => kind ?? "",
    };
}

/// <summary>
/// One +/- row in the full trail for one card — "where did the balance go".
/// An entry CAN arrive with CardNumber blank, a gap the detail endpoint surfaces rather than hides.
/// </summary>
public class GiftCardEntry : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }

    /// <summary>The card's number — links the row to <see cref="GiftCard.Number"/>.</summary>
    public string CardNumber { get; set; } = "";

    /// <summary>Ore amount by which this card's balance changed (signed by <see cref="Kind"/>:
    /// positive for <c>issue</c>/<c>return</c>, negative for <c>redeem</c>/<c>cancel</c>; a
    /// compensating <c>unredeem</c> uses the opposite sign of the redemption it cancels).</summary>
    public long AmountOre { get; set; }

    /// <summary>Issue/Redeem/Unredeem/Return/Cancel — see <see cref="GiftCardEntryKinds"/>.</summary>
    public string Kind { get; set; } = GiftCardEntryKinds.Redeem;

    /// <summary>This entry's own TransId — what <see cref="RefTransId"/> children point back at.</summary>
    public string? TransId { get; set; }
    /// <summary>
    /// Points at the parent entry's TransId, for example the redemption an unredeem reverses.
    /// </summary>
    public string? RefTransId { get; set; }

    public string? RegisterId { get; set; }
    public Guid? ShopId { get; set; }
    public string? EmpId { get; set; }

    /// <summary>Where the movement came from — here the register.</summary>
    public string Source { get; set; } = "kasse";

    /// <summary>The operator's clock, not the upload time.</summary>
    public DateTime At { get; set; } = DateTime.UtcNow;

    /// <summary>Text from the cancel/return screen.</summary>
    public string? Reason { get; set; }

    public bool Offline { get; set; }
    /// <summary>
    /// Marks an entry recorded while the till was offline that took more than the balance allowed.
    /// </summary>
    public bool OverUse { get; set; }
}
