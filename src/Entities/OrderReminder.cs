namespace Pos.Domain.Entities;

/// <summary>A waiting-for-the-customer reminder sent from /ordrer, and the receipt of it. One row per reminder: a → else b reads back as Count = 2; the third
/// attempt inserts Kind = 9 = Disposed rather than a fourth SMS.</summary>
public class OrderReminder
{
    /// <summary>The third-attempt marker — the only Kind that is not 0/1/2.</summary>
    public const int Disposed = 9;

    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid OrderId { get; set; }
    /// <summary>0 = SMS a, 1 = SMS b, 9 = Disposed (the third attempt).</summary>
    public int Kind { get; set; }
    /// <summary>
    /// Channel defaults to "sms"; SmsId stays null for a Disposed row, which sends nothing.
    /// </summary>
    public string Channel { get; set; } = "sms";
    public Guid? SmsId { get; set; }
    public DateTime At { get; set; } = DateTime.UtcNow;
    /// <summary>The clerk's empId — which register the reminder was sent from.</summary>
    public string? By { get; set; }
}
