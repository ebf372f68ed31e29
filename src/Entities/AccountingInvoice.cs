namespace Pos.Domain.Entities;

/// <summary>A sales invoice in the accounting software.
/// A voucher records completed sales directly in the ledger; an invoice lets the merchant
/// review it (Draft), correct it, emit it with a real number (Posted), and track payment
/// (Paid) — whether the sale was cash or against account.</summary>
public class AccountingInvoice
{
    public Guid Id { get; set; }
    public Guid CustomerId { get; set; }
    public string CustomerName { get; set; } = "";
    /// <summary>
    /// Provider holds the same short provider keys used on the transfer rows.
    /// </summary>
    public string Provider { get; set; } = "";

    /// <summary>Draft → Posted → Paid (an unsaved draft deletes outright).</summary>
    public string Status { get; set; } = "Draft";
    public string? ExternalId { get; set; }
    /// <summary>Provider's invoice number — only set once posted.</summary>
    public long? Number { get; set; }
    /// <summary>Total, øre (inkl. moms).</summary>
    public long AmountOre { get; set; }
    /// <summary>
    /// Emailed is independent of Status: a posted or paid invoice may still be unsent.
    /// </summary>
    public bool Emailed { get; set; }
    public string? LastError { get; set; }
    /// <summary>JSON of the source journal/entry ids — what lets the transfer worker mark
    /// those sales accounted.</summary>
    public string EntryIdsJson { get; set; } = "[]";
    public string? CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
