using Pos.Domain;
using Pos.Domain.Cash;

namespace Pos.Domain.Entities;

/// <summary>
/// One cash count at a register: the counted cash by denomination and foreign currency. Amounts are integer øre.
/// </summary>
public class CashCount
{
    public Guid Id { get; set; }
    public string RegisterId { get; set; } = "";
    /// <summary>Client-generated idempotency key.</summary>
    public string LocalId { get; set; } = "";
    /// <summary>The cashier who ran the count.</summary>
    public string EmpId { get; set; } = "";
    public CashCountKind Kind { get; set; }
    /// <summary>Device clock.</summary>
    public DateTime CountedAt { get; set; }
    /// <summary>
    /// Links the count to a day close; null when the count was not tied to one.
    /// </summary>
    public long? ZNr { get; set; }
    /// <summary>Server clock.</summary>
    public DateTime ReceivedAt { get; set; } = DateTime.UtcNow;
    public long? OpeningOre { get; set; }
    public long? ExpectedOre { get; set; }
    /// <summary>
    /// Always present, unlike the expected and difference amounts, which may be absent.
    /// </summary>
    public long CountedDkkOre { get; set; }
    public long? DifferenceOre { get; set; }
    public string? DifferenceReason { get; set; }
    /// <summary>Banking amount taken out with the count.</summary>
    public long? BankDepositOre { get; set; }
    /// <summary>The new opening amount after the count; null on older counts.</summary>
    public long? NextOpeningOre { get; set; }
    public List<CashCountLine> Lines { get; set; } = new();
    public List<CashCountForeign> Foreign { get; set; } = new();
}

/// <summary>One denomination line of a count.</summary>
public class CashCountLine
{
    public Guid Id { get; set; }
    public Guid CashCountId { get; set; }
    public string Currency { get; set; } = "DKK";
    /// <summary>
    /// Denomination in minor units of Currency, e.g. a 200 kr note is 20000 with Count 3 giving
    /// 60000 øre.
    /// </summary>
    public long ValueMinor { get; set; }
    public int Count { get; set; }
}

/// <summary>One foreign-currency line of a count.</summary>
public class CashCountForeign
{
    public Guid Id { get; set; }
    public Guid CashCountId { get; set; }
    public string Currency { get; set; } = "EUR";
    public long TotalMinor { get; set; }
    /// <summary>
    /// DkkOre holds the converted amount, e.g. 5000 EUR minor units at rate 7.46 gives 37300 øre;
    /// the rate is kept beside it so the conversion can be re-checked.
    /// </summary>
    public decimal RateToDkk { get; set; }
    public long DkkOre { get; set; }
}
