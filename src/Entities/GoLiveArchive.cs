namespace Pos.Domain.Entities;

/// <summary>
/// A cutover's own audit stamp, and the point the system is built from. Saying
/// "from here on is the real system, before this is the old one" needs more than a date
/// written down: a terminal that upgrades late, one whose clock is minutes off, one that
/// was never reached at all — the evidence of each has to be computable, and computing it
/// requires knowing exactly where the cut was, which is not a fact recoverable afterwards.
/// </summary>
public class GoLiveArchive
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string CompanyName { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string CreatedBy { get; set; } = "";

    /// <summary>The cutover's own clock (UTC) — compared against every archived push's
    /// ReceivedAt. That is set on THIS server, never taken from the device, which is what
    /// makes the comparison trustworthy even when a till's clock is not.</summary>
    public DateTime Cutoff { get; set; }

    /// <summary>Counts taken while it ran (basis, open orders, at-risk pushes …). JSON so
    /// a cutover can keep whatever the system had to say about it later.</summary>
    public string CountsJson { get; set; } = "{}";

    /// <summary>Where the SAF-T was written on the data drive, so the file survives a kiosk
    /// reinstall.</summary>
    public string Folder { get; set; } = "";
    public string SaftFileName { get; set; } = "";

    /// <summary>Running · Done · Failed.</summary>
    public string Status { get; set; } = "Done";
    public string? Error { get; set; }

    /// <summary>The client passed NoOpenOrders / KeepOpenOrders explicitly rather than silence.</summary>
    public bool KeepOpenOrders { get; set; }
}
