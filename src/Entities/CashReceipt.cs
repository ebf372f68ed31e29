/*
 * Describes one cash voucher waiting to be transferred to accounting, as an ITransferRow. It
 * carries the voucher's origin: company, optional shop, register and movement. It also holds the
 * amount in øre, the counter account, the VAT code and the text. The remaining fields track the
 * transfer itself: status, the external id and version, the voucher number, the attempt count and
 * next retry time, the last error, and when sending began.
 */
using System;
using Pos.Domain.Enums;

namespace Pos.Domain.Entities;

/// <summary>Et kassebilag der venter på at blive overført til regnskabet.</summary>
public class CashReceipt : ITransferRow
{
    public Guid Id { get; set; }
    public string Provider { get; set; } = "";
    public Guid CompanyId { get; set; }
    public Guid? ShopId { get; set; }
    public string? RegisterId { get; set; }
    public string? MovementLocalId { get; set; }
    public DateOnly Date { get; set; }
    /// <summary>Beløb i øre.</summary>
    public long AmountOre { get; set; }
    /// <summary>Modkontoen for bilaget.</summary>
    public int? ExpenseAccount { get; set; }
    public string? VatCode { get; set; }
    public Guid? AttachmentId { get; set; }
    public string Text { get; set; } = "";
    /// <summary>
    /// Defaults to "till" when the creator sets no other source.
    /// </summary>
    public string Source { get; set; } = "till";
    public string? CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public AccountingTransferStatus Status { get; set; }
    public string? ExternalId { get; set; }
    public string? ExternalVersion { get; set; }
    public long? VoucherNumber { get; set; }
    /// <summary>
    /// Starts at 0 on a new receipt.
    /// </summary>
    public int Attempts { get; set; }
    public DateTime? NextAttemptAt { get; set; }
    public string? LastError { get; set; }
    public DateTime? SendingSince { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? UpdatedBy { get; set; }
}
