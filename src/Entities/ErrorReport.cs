using Pos.Domain.Diagnostics;
using Pos.Domain.Entities;

namespace Pos.Domain.Entities;

/// <summary>
/// One distinct problem reported by a device, aggregated the way Sentry or Firebase
/// Crashlytics group issues: by fingerprint.
///
/// The same 500-case does not produce 500 rows. The first occurrence creates the row; every
/// later one bumps Count and LastSeen on it and only (maybe) stores one more
/// ErrorReportOccurrence carrying that occurrence's own log. The group is the thing the
/// operator acts on, the occurrences are the evidence.
/// </summary>
public class ErrorReport
{
    public Guid Id { get; set; }

    /// <summary>sha256(platform|component|errorTypeFamily|normalizedMessage|firstStackFrame),
    /// 32 hex chars. Computed server-side from the report — the app sends the ingredients,
    /// not the conclusion, so two apps can never disagree about what "the same" means.</summary>
    public string Fingerprint { get; set; } = "";

    /// <summary>error | offline | crash | sync | print | timeout | network | payment | unknown.</summary>
    public string Kind { get; set; } = "error";

    public ErrorSeverity Severity { get; set; } = ErrorSeverity.Error;

    /// <summary>POS / Kiosk / Terminal / Server.</summary>
    public string Component { get; set; } = "";

    /// <summary>First line of the message, for listing — the full text lives on the occurrence.</summary>
    public string Message { get; set; } = "";
    public string? ExceptionType { get; set; }
    public string? Stack { get; set; }

    /// <summary>A critical report cannot be dismissed by pruning and outlives the general
    /// retention, because it is the evidence an incident happened.</summary>
    public bool Critical { get; set; }
    public string? CriticalReason { get; set; }

    // --- who saw it ---

    public Guid? CompanyId { get; set; }
    public string? CompanyName { get; set; }
    public string? DeviceId { get; set; }
    public string? DeviceName { get; set; }
    public string? Version { get; set; }

    public DateTime FirstSeen { get; set; }
    public DateTime LastSeen { get; set; }

    /// <summary>Total occurrences across all devices — incremented, not re-counted.</summary>
    public int Count { get; set; }

    public ErrorReportStatus Status { get; set; }
    public DateTime? StatusAt { get; set; }
    public string? StatusBy { get; set; }

    /// <summary>Last time this raised an OperatorAlert — lets a group repeating every
    /// five seconds raise one alert, not one per occurrence.</summary>
    public DateTime? LastAlertAt { get; set; }
    public string? LastAlertNote { get; set; }
}

/// <summary>
/// One device's reporting of a group. Optional: the group already has counts, so this only
/// adds per-device detail and carries that occurrence's (compressed) log.
/// </summary>
public class ErrorReportOccurrence
{
    public Guid Id { get; set; }
    public Guid ReportId { get; set; }

    /// <summary>The app's own clock — shown next to ReceivedAt, because a POS and a Terminal
    /// in the same shop routinely disagree by minutes and the order still matters.</summary>
    public DateTime OccurredAt { get; set; }
    public DateTime ReceivedAt { get; set; }

    public Guid? CompanyId { get; set; }
    public string? CompanyName { get; set; }
    public string? DeviceId { get; set; }
    public string? DeviceName { get; set; }

    /// <summary>The device's key (serial / HardwareId / assigned register).</summary>
    public string DeviceKey { get; set; } = "";
    public string? Version { get; set; }
    public ErrorSeverity Severity { get; set; }

    /// <summary>Full, untruncated message — the group keeps a one-line preview.</summary>
    public string Message { get; set; } = "";

    /// <summary>The log tail that ships WITH this occurrence, gzip.</summary>
    public byte[]? LogGz { get; set; }
    /// <summary>
    /// Size of the log, kept alongside the compressed bytes. Zero or unset when no log was shipped.
    /// </summary>
    public int LogBytes { get; set; }

    /// <summary>How many occurrences this one report stands for; 1 unless the client says otherwise.</summary>
    public int Count { get; set; } = 1;
}
