/*
 * Models punch cards as three record kinds: the sold card with its price, VAT rate, optional value
 * cap, expiry and cancellation; one event row per card action, tied to the card by its number
 * string rather than its id; and a register's short-lived hold on a card. Event kinds come from
 * the fixed string set in ClipCardUseKinds, which also maps each kind to its display label.
 */
namespace Pos.Domain.Entities;

/// <summary>A sold punch card.</summary>
public class ClipCard : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string Number { get; set; } = "";
    public Guid TypeId { get; set; }
    public string TypeName { get; set; } = "";
    public Guid? ItemId { get; set; }
    public long PriceOre { get; set; }
    /// <summary>
    /// Defaults to 25, matching the item default, so a card built without an explicit rate is sold
    /// at 25 percent VAT.
    /// </summary>
    public int VatRate { get; set; } = 25;
    public int Uses { get; set; }
    public long? MaxValueOre { get; set; }
    public DateTime SoldAt { get; set; } = DateTime.UtcNow;
    public string? SoldTransId { get; set; }
    public string? RegisterId { get; set; }
    public Guid? ShopId { get; set; }
    public string? EmpId { get; set; }
    public DateTime? ExpiresAt { get; set; }
    public DateTime? CancelledAt { get; set; }
    public string? CancelReason { get; set; }
}

/// <summary>One event on a punch card; <see cref="Kind"/> is one of <see cref="ClipCardUseKinds"/>.</summary>
public class ClipCardUse : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string CardNumber { get; set; } = "";
    /// <summary>
    /// Defaults to Redeem, so a use row created without setting Kind is counted as a redemption.
    /// </summary>
    public string Kind { get; set; } = ClipCardUseKinds.Redeem;
    public int Uses { get; set; }
    public long ValueOre { get; set; }
    public DateTime At { get; set; } = DateTime.UtcNow;
    public string? TransId { get; set; }
    public Guid? ItemId { get; set; }
    public string? RegisterId { get; set; }
    public Guid? ShopId { get; set; }
    public string? EmpId { get; set; }
    public string Source { get; set; } = "kasse";
    public string? Reason { get; set; }
    public long? PrepaidOre { get; set; }
    public bool Offline { get; set; }
    public bool OverUse { get; set; }
}

public static class ClipCardUseKinds
{
    public const string Issue = "issue";
    public const string Redeem = "redeem";
    public const string Unredeem = "unredeem";
    public const string Return = "return";
    public const string Cancel = "cancel";

    /// <summary>
    /// Holds the same five constants that Label maps, in declaration order; Label turns a null kind
    /// into an empty string.
    /// </summary>
    public static readonly IReadOnlyList<string> All = new[] { Issue, Redeem, Unredeem, Return, Cancel };

    /// <summary>Display label of a kind; unknown kinds are shown as they are.</summary>
    public static string Label(string? kind) => kind switch
    {
        Issue => "Solgt",
        Redeem => "Brugt",
        Unredeem => "Retur af brugt vare",
        Return => "Kort returneret",
        Cancel => "Annulleret",
        _ => kind ?? "",
    };
}

/// <summary>A temporary hold on a punch card by a register.</summary>
public class ClipCardReservation
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string CardNumber { get; set; } = "";
    public string RegisterId { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Has no default, so it must be set on creation: left at DateTime.MinValue it is never later
    /// than the current time, and IsActive returns false from the start.
    /// </summary>
    public DateTime ExpiresAt { get; set; }
    public DateTime? ReleasedAt { get; set; }
    public DateTime? ConfirmedAt { get; set; }

    /// <summary>Neither released nor confirmed, and not yet expired.</summary>
    public bool IsActive(DateTime nowUtc) =>
        ReleasedAt is null && ConfirmedAt is null && ExpiresAt > nowUtc;
}
