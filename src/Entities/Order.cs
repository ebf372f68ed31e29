namespace Pos.Domain.Entities;

using System.Linq;
using Pos.Domain.Enums;

public class Order
{
    /// <summary>The visible half of an order number — the barcode carries the same string.</summary>
    public const string NumberPrefix = "R-";

    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    /// <summary>Which register took the order.</summary>
    public string? RegisterId { get; set; }
    public Guid? CustomerId { get; set; }
    public string? CustomerName { get; set; }
    public string? CustomerPhone { get; set; }
    public OrderStatus Status { get; set; }
    /// <summary>Barcode shown in the register ("Tag kvittering").</summary>
    public string OrderNo { get; set; } = "";
    public DateTime ReceivedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? InCleaningAt { get; set; }
    public DateTime? ReadyAt { get; set; }
    public DateTime? PickedUpAt { get; set; }
    public DateTime? PickupDue { get; set; }
    /// <summary>Where the finished garment hangs.</summary>
    public string? RackLocation { get; set; }
    /// <summary>Per-order opt-in, not a tenant default.</summary>
    public bool SmsWhenReady { get; set; }
    public DateTime? SmsSentAt { get; set; }
    public bool PaidUpfront { get; set; }
    public bool IsPaid { get; set; }
    public long TotalOre { get; set; }
    public string? Note { get; set; }
    public string? EmpId { get; set; }
    /// <summary>URL-safe per-order token for the public barcode status page,
    /// so the web portal can show progress without login and never needs a predictable order number.</summary>
    public string? StatusToken { get; set; }

    public List<OrderLine> Lines { get; set; } = new();
    public List<OrderPiece> Pieces { get; set; } = new();

    /// <summary>
    /// Zero-padded to at least six digits: 42 becomes "R-000042". Series 9 tops out at 999999, so
    /// every series number stays six digits.
    /// </summary>
    public static string FormatOrderNo(long n) => $"{NumberPrefix}{n:D6}";

    /// <summary>True for anything after an "R-" prefix; false for the legacy untyped
    /// "RXXXXXX" values.</summary>
    public static bool IsValidOrderNo(string s) =>
        s.StartsWith(NumberPrefix, StringComparison.Ordinal) && s.Length > NumberPrefix.Length;

    /// <summary>
    /// The piece number is padded to two digits: ("R-300001", 3) becomes "R-300001-03". A piece
    /// number of 100 or more widens the suffix.
    /// </summary>
    public static string PieceBarcode(string orderNo, int pieceNo) => $"{orderNo}-{pieceNo:D2}";
}

/// <summary>
/// Per-register no-series for order numbers. Each till mints "R-" + digits from its OWN
/// 100000-wide series, so two tills that sold while cut off from each other can never collide.
/// </summary>
public static class OrderNumberSeries
{
    /// <summary>
    /// The width of one register's series. Offset multiplies the series number by this.
    /// </summary>
    public const long Size = 100_000;

    /// <summary>The positional rule: (sum of the id's character values) mod 9, plus one, is the
    /// register's series.</summary>
    public static int Legacy(string registerId) => 1 + registerId.Sum(ch => ch) % 9;

    /// <summary>The start of a series, without the "R-" prefix.</summary>
    public static long Offset(int series) => series * Size;

    /// <summary>The numeric part of an "R-" order number, or null for any other shape.</summary>
    public static long? Number(string orderNo)
    {
        // Null, empty or anything without the exact "R-" prefix returns null rather than throwing,
        // so legacy "RXXXXXX" numbers are simply outside every series.
        if (string.IsNullOrEmpty(orderNo) || !orderNo.StartsWith(Order.NumberPrefix, StringComparison.Ordinal))
        {
            return null;
        }
        var digits = orderNo[Order.NumberPrefix.Length..];
        // Digits only: `long.Parse` alone takes a leading sign as well, and "R--1"
        // parsing to -1 would sail through every comparison below it.
        if (digits.Length is > 15 or 0 || !digits.All(char.IsAsciiDigit))
        {
            return null;
        }
        // Only ASCII digits reach this call, so invariant culture only guards against
        // culture-specific parsing rules.
        return long.Parse(digits, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Both bounds are exclusive, so the series start itself is never in the series. For series 3
    /// that is 300001 to 399999; 300000 and 400000 are outside.
    /// </summary>
    public static bool InSeries(long number, int series) =>
        number > Offset(series) && number < Offset(series) + Size;

    /// <summary>The first and last order number of one series.</summary>
    public static (string First, string Last) Range(int series)
    {
        // Mirrors InSeries: series 3 gives ("R-300001", "R-399999").
        return (Order.FormatOrderNo(Offset(series) + 1), Order.FormatOrderNo(Offset(series) + Size - 1));
    }
}
