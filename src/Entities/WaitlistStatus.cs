namespace Pos.Domain.Entities;

/// <summary>Where a waitlist entry stands.</summary>
public enum WaitlistStatus
{
    Waiting,
    Notified,
    Booked,
    Expired,
    Cancelled,
}
