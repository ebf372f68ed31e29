namespace Pos.Domain.Entities;

/// <summary>Transfer of an end-of-day Z-report to the accounting provider as a voucher.</summary>
public class AccountingTransfer : ITransferRow
{
    /// <summary>
    /// Rows are shared with AccountingPeriodTransfer through ITransferRow, so status, retry and
    /// claim fields must stay in step across both types.
    /// </summary>
    public Guid Id { get; set; }
    public Guid ZReportId { get; set; }
    public long ReportNo { get; set; }
    public string RegisterId { get; set; } = "";
    public string Provider { get; set; } = "";   // "dinero" | "uniconta"

    /// <summary>
    /// New rows start Pending; ExternalId and VoucherNumber stay null until the provider has
    /// accepted the voucher.
    /// </summary>
    public AccountingTransferStatus Status { get; set; } = AccountingTransferStatus.Pending;
    public string? ExternalId { get; set; }
    /// <summary>Provider's document version — the consistency token for an update.</summary>
    public string? ExternalVersion { get; set; }
    /// <summary>Voucher number in the accounting provider.</summary>
    public long? VoucherNumber { get; set; }
    /// <summary>Total (inkl. moms), øre — for the list shown.</summary>
    public long AmountOre { get; set; }

    /// <summary>
    /// Attempts and NextAttemptAt drive the worker's retry; LastError keeps the most recent failure
    /// text.
    /// </summary>
    public int Attempts { get; set; }
    public DateTime? NextAttemptAt { get; set; }
    public string? LastError { get; set; }
    /// <summary>Claim timestamp for a Sending row; lets the worker recover abandoned transfers.</summary>
    public DateTime? SendingSince { get; set; }

    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? UpdatedBy { get; set; }
}

/// <summary>What a transfer covers — a Z-report (default), or a custom period of calendar
/// days / the fixed business day.</summary>
public static class TransferPeriods
{
    public const string ZReport = "z";
    public const string CalendarDay = "calendarDay";
    public const string BusinessDay = "businessDay";

    /// <summary>
    /// Comparison is exact and case-sensitive, so "Z" or "CalendarDay" are rejected; only the three
    /// constants pass.
    /// </summary>
    public static bool IsValid(string v) => v is ZReport or CalendarDay or BusinessDay;

    /// <summary>Danish label for the sender's list.</summary>
    public static string Label(string v) => v switch
    {
        CalendarDay => "Kalenderdag",
        BusinessDay => "Forretningsdag",
        _ => "Z-rapport",
    };
}

/// <summary>Transfer of a period's turnover — whole calendar days or the business day — as a
/// voucher, for accountants who want transactions without Z-reports.</summary>
public class AccountingPeriodTransfer : ITransferRow
{
    public Guid Id { get; set; }
    public Guid ShopId { get; set; }
    /// <summary>
    /// Must be one of the TransferPeriods constants; this type defaults to a calendar day, never to
    /// a Z-report.
    /// </summary>
    public string PeriodKind { get; set; } = TransferPeriods.CalendarDay;
    /// <summary>The period's key, the same as the entry's Reference: "2026-05-18" for a
    /// calendar day, the BusinessDay identity for the business day.</summary>
    public string PeriodKey { get; set; } = "";
    /// <summary>
    /// PeriodStart and PeriodEnd bound the entries counted into AmountOre.
    /// </summary>
    public DateTime PeriodStart { get; set; }
    public DateTime PeriodEnd { get; set; }
    public string Provider { get; set; } = "";   // "dinero" | "uniconta"

    public AccountingTransferStatus Status { get; set; } = AccountingTransferStatus.Pending;
    public string? ExternalId { get; set; }
    /// <summary>Provider's document version — the consistency token for an update.</summary>
    public string? ExternalVersion { get; set; }
    /// <summary>Voucher number in the accounting provider.</summary>
    public long? VoucherNumber { get; set; }
    /// <summary>Total (inkl. moms) of the included, not-yet-transferred entries, øre.</summary>
    public long AmountOre { get; set; }

    public int Attempts { get; set; }
    public DateTime? NextAttemptAt { get; set; }
    public string? LastError { get; set; }
    /// <summary>Claim timestamp for a Sending row; lets the worker recover abandoned transfers.</summary>
    public DateTime? SendingSince { get; set; }

    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? UpdatedBy { get; set; }
}
