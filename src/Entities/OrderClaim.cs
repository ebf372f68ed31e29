namespace Pos.Domain.Entities;

/// <summary>An open claim on an order line, and the redo order opened because of it.</summary>
public class OrderClaim
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    /// <summary>The disputed order is settled against what it was paid — refunding is
    /// not done here, but the reference is kept.</summary>
    public Guid OrderId { get; set; }
    public string OrderNo { get; set; } = "";
    public string? OrderRegisterId { get; set; }
    /// <summary>Null for a claim on the whole order.</summary>
    public Guid? OrderLineId { get; set; }
    public string? ItemName { get; set; }
    /// <summary>
    /// Reason and Status are free strings defaulting to "other" and "open"; DecidedAt and DecidedBy
    /// fill in when the claim leaves the open state.
    /// </summary>
    public string Reason { get; set; } = "other";
    public string? Notes { get; set; }
    public string Status { get; set; } = "open";

    public Guid? CustomerId { get; set; }
    public string? CustomerName { get; set; }
    public string? CustomerPhone { get; set; }

    /// <summary>What the clerk said to the customer — the outcome is phone-call borne.</summary>
    public string? OutcomeNote { get; set; }
    /// <summary>
    /// RedoOrderId and RedoOrderNo are set together when a redo order is opened.
    /// </summary>
    public Guid? RedoOrderId { get; set; }
    public string? RedoOrderNo { get; set; }

    // ---- refund linkage ----
    /// <summary>The refund's transaction id (<c>T</c> + 12 hex), when the claim was settled by
    /// refund. Set at claim time as a reference to the sibling CashTransaction; the register
    /// that created the refund knows whether it sits on the same tenant/DB.</summary>
    public string? TransId { get; set; }
    /// <summary>Total refunded in øre (inkl./incl. moms/VAT on the paying transaction). Mirrors
    /// the sibling CashTransaction's <c>AmountInOre</c> (negative) for read-only settlement
    /// queries that need the value without looking it up.</summary>
    public long? AmountOre { get; set; }
    /// <summary>The original transaction's id — the settlement reference. For cross-register
    /// refunds on the same tenant DB the refunding <c>CashTransaction.AmountInOre</c> is also
    /// available via the original CashTransaction row; this is mirrored here so a back-office
    /// query without a join can see the same truth.</summary>
    public string? OriginalTransId { get; set; }
    /// <summary>The owning client, for trigger-free ClientSync stamping.</summary>
    public Guid? ClientId { get; set; }

    public string? RegisterId { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? DecidedAt { get; set; }
    public string? DecidedBy { get; set; }
}
