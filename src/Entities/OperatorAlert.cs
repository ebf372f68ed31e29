using Pos.Domain.Entities;

namespace Pos.Domain.Entities;

/// <summary>
/// A public failure seen by the backoffice. This is deliberately separate from the
/// audit trail: audit says what was done, this keeps what visibly went wrong long enough
/// to stop staff missing it.
/// </summary>
public class OperatorAlert
{
    public const string KindAlert = "alert";
    public const string KindOverflow = "overflow";
    public const string KindTest = "test";

    /// <summary>A note about something that is worth seeing but doesn't demand acknowledgement —
    /// a terminal that cancelled an action. Never reads as an error on its own.</summary>
    public const string KindNotice = "notice";

    /// <summary>
    /// Paired with SmsMessageId, so clearing either side can find the other.
    /// </summary>
    public const string KindSupport = "support";
    public Guid Id { get; set; }

    /// <summary>alert | overflow | test | notice | support</summary>
    public string AlertKind { get; set; } = KindAlert;
    public string Text { get; set; } = "";
    public DateTime At { get; set; }

    /// <summary>For an error-overview alert: the group that raised it, so taking it also
    /// acknowledges that group instead of leaving it to alert again on its own.</summary>
    public Guid? ReportId { get; set; }

    /// <summary>For a support case: the case itself, so taking the alert or deleting the
    /// case can clear either side without leaving the other stranded.</summary>
    public Guid? SmsMessageId { get; set; }
    public string? Actor { get; set; }
}
