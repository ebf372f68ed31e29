namespace Pos.Domain.Entities;

/// <summary>A change a local admin staged for the merchant, against a head they had. The
/// merchant applies it through the normal path — it arrives as an ordinary write, under the
/// merchant's identity — and the answer comes back to the register.</summary>
public class AdminChange
{
    public Guid Id { get; set; }                       // generated on the register
    public Guid EntityId { get; set; }
    /// <summary>The head the admin's UI was built on — what the result reports back, so the
    /// admin's head can step over any write they did themselves in the meantime.</summary>
    public long BaseVersion { get; set; }
    public string? EmpId { get; set; }                 // the local admin who made it
    public DateTime At { get; set; }
    public string RegisterId { get; set; } = "";
    public string Kind { get; set; } = "";             // "upsert" | "delete"
    public DateTime ReceivedAt { get; set; } = DateTime.UtcNow;

    // filled in by the merchant's answer:
    /// <summary>Full rows, as JSON — the projection the register's admin uses is richer than
    /// ChangeFeed.Upsert's (BookableOnline, ShowOnKiosk…), so this is not Upsert's `row`.</summary>
    public string FieldsJson { get; set; } = "{}";
    /// <summary>
    /// An empty string, not null, means pending; ResultJson stays "{}" until an answer arrives.
    /// </summary>
    public string Status { get; set; } = "";           // "" while pending, else applied|rejected
    public string ResultJson { get; set; } = "{}";
}
