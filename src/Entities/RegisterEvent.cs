namespace Pos.Domain.Entities;

/// <summary>
/// A non-transaction register event — log-in, Z, Total, ±Kasse, System.
/// Stored as JSON wire objects matching the SET Go RegisterEvent / Event DTOs.
/// RegisterId is denormalized here (the SET Go Event has no register_id — not added).
/// </summary>
public class RegisterEvent
{
    public Guid Id { get; set; }
    public string RegisterId { get; set; } = "";
    /// <summary>
    /// Device-generated; with RegisterId it identifies the event across syncs.
    /// </summary>
    public string EventLocalId { get; set; } = "";  // device-generated EV… — sync lineage
    public Pos.Domain.Enums.EventType EventType { get; set; }
    public DateTime EventDateTime { get; set; }
    /// <summary>
    /// For log_out this and Text both carry the matching login's TransId.
    /// </summary>
    public string? TransId { get; set; }        // log_out references the login "T…" here
    public string? EmpId { get; set; }          // optional
    public string? Text { get; set; }            // log_out: the log_in TransId; others: free text
    public DateTime ReceivedAt { get; set; } = DateTime.UtcNow;
}
