namespace Pos.Domain.Entities;

/// <summary>
/// One card payment job sent to a terminal, tracked through the POS state machine described on
/// State.
/// </summary>
public class TerminalPayment
{
    /// <summary>
    /// Identifies this job across POS, terminal and backoffice updates.
    /// </summary>
    public Guid RequestId { get; set; }
    public string TerminalId { get; set; } = "";
    public string RegisterId { get; set; } = "";
    public string Kind { get; set; } = "";
    /// <summary>
    /// Amount in øre: 12500 means 125.00 in Currency.
    /// </summary>
    public long AmountOre { get; set; }
    public string Currency { get; set; } = "DKK";
    public string? Reference { get; set; }
    public string? EmpId { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime ReceivedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// The POS-side payment state machine: "sent" while the POS keeps trying to deliver the
    /// job, then "accepted"/"waiting-for-card"/"approved"/"declined"/"cancelled"/"failed",
    /// or "timeout" once our overall budget is spent.
    /// </summary>
    public string? State { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? Message { get; set; }
    /// <summary>
    /// Null until a final result arrives. False alone does not distinguish declined, cancelled and
    /// failed; State does.
    /// </summary>
    public bool? Approved { get; set; }
    public string? ResultJson { get; set; }
    /// <summary>
    /// Stays null for a job still in progress.
    /// </summary>
    public DateTime? CompletedAt { get; set; }

    /// <summary>When the terminal reports the payment job was delivered to it.</summary>
    public DateTime? TerminalReceivedAt { get; set; }

    /// <summary>When the terminal reports waiting for the customer's card — the moment the
    /// "insert/tap card" hint becomes true for this job.</summary>
    public DateTime? WaitingForCardAt { get; set; }

    /// <summary>The supplier's own transaction id for this payment, when it produces one.</summary>
    public string? TransId { get; set; }

    /// <summary>The currency the terminal's engine reports it actually charged in — checked
    /// against what the POS asked for, since a card can't prove its own currency.</summary>
    public string? EngineCurrency { get; set; }

    /// <summary>How the card terminal is physically attached — "lan" or "usb".</summary>
    public string? Transport { get; set; }
}
