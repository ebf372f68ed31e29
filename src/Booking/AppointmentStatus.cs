namespace Pos.Domain.Booking;

/// <summary>
/// Lifecycle of a booked appointment.
/// </summary>
public enum AppointmentStatus
{
    /// <summary>
    /// New appointments begin here until payment has been received.
    /// </summary>
    PendingPayment,
    Booked,
    CheckedIn,
    Completed,
    Cancelled,
    LateCancelled,
    NoShow,
    Expired,
}
