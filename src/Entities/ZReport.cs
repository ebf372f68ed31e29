using System.ComponentModel.DataAnnotations.Schema;
using Pos.Domain;

namespace Pos.Domain.Entities;

/// <summary>
/// A register's day close. All amounts are integer øre.
/// </summary>
public class ZReport
{
    /// <summary>
    /// Row identity; the register and report number below identify the close within the tenant's
    /// reporting.
    /// </summary>
    public Guid Id { get; set; }
    public string RegisterId { get; set; } = "";

    /// <summary>"Z-nr".</summary>
    public long ReportNo { get; set; }

    public DateTime PeriodStart { get; set; }
    public DateTime PeriodEnd { get; set; }
    /// <summary>
    /// The range of transaction numbers covered by this close.
    /// </summary>
    public long FromNr { get; set; }
    public long ToNr { get; set; }

    public int TransactionCount { get; set; }
    /// <summary>Total of the day's sales incl. VAT.</summary>
    public long SalesInOre { get; set; }
    /// <summary>The day's sales ex. VAT.</summary>
    public long SalesExOre { get; set; }
    /// <summary>Returns incl. VAT.</summary>
    public long ReturnsInOre { get; set; }
    /// <summary>All transactions incl. VAT.</summary>
    public long NetInOre { get; set; }
    /// <summary>The printed grand total.</summary>
    public long GrandTotalInOre { get; set; }

    /// <summary>Cash in the drawer at the close.</summary>
    public long CashInDrawerOre { get; set; }
    /// <summary>
    /// Training sales are counted apart from real sales so they can be shown separately on the
    /// report.
    /// </summary>
    public int TrainingCount { get; set; }
    public long TrainingInOre { get; set; }
    public int VoidCount { get; set; }
    public int CopyReceiptCount { get; set; }
    public int ProformaReceiptCount { get; set; }

    /// <summary>Cash float at the opening of the day.</summary>
    public long OpeningFloatOre { get; set; }
    public int CashInCount { get; set; }
    public long CashInOre { get; set; }
    public int CashOutCount { get; set; }
    public long CashOutOre { get; set; }
    /// <summary>
    /// Nullable counterparts below stay null when no count was made, so zero means a real zero, not
    /// a missing count.
    /// </summary>
    public long ExpectedCashOre { get; set; }
    /// <summary>The amount counted at the close and its difference from the expected amount; null when not counted.</summary>
    public long? CountedCashOre { get; set; }
    public long? CashDifferenceOre { get; set; }
    /// <summary>The amount taken out for banking at the close.</summary>
    public long? BankDepositOre { get; set; }

    /// <summary>Who performed the close.</summary>
    public string? EmpId { get; set; }

    /// <summary>
    /// Full report incl. per-payment-method lines, per-VAT-rate lines and cash
    /// movements, snapshotted at close.
    /// </summary>
    public string DetailsJson { get; set; } = "{}";

    /// <summary>
    /// Set from the server clock when the object is created, not from the device.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
