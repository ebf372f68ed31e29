/*
 * Extension methods sort an AppointmentStatus into overlapping groups (holds time, final, open,
 * can check out) and give each status a Danish display label.
 */
namespace Pos.Domain.Booking;

public static class AppointmentStatuses
{
    public static readonly AppointmentStatus[] All = Enum.GetValues<AppointmentStatus>();

    /// <summary>
    /// PendingPayment counts as holding time but is neither open nor eligible for checkout, so an
    /// unpaid appointment occupies its time without being open.
    /// </summary>
    public static bool HoldsTime(this AppointmentStatus s) =>
        s is AppointmentStatus.PendingPayment or AppointmentStatus.Booked or AppointmentStatus.CheckedIn;

    public static bool IsFinal(this AppointmentStatus s) =>
        s is AppointmentStatus.Completed or AppointmentStatus.Cancelled or AppointmentStatus.LateCancelled
          or AppointmentStatus.NoShow or AppointmentStatus.Expired;

    public static bool IsOpen(this AppointmentStatus s) =>
        s is AppointmentStatus.Booked or AppointmentStatus.CheckedIn;

    public static bool CanCheckout(this AppointmentStatus s) =>
        s is AppointmentStatus.Booked or AppointmentStatus.CheckedIn;

    /// <summary>
    /// Any value without a case here falls back to its enum member name.
    /// </summary>
    public static string Label(this AppointmentStatus s) => s switch
    {
        AppointmentStatus.PendingPayment => "Afventer betaling",
        AppointmentStatus.Booked => "Booket",
        AppointmentStatus.CheckedIn => "Tjekket ind",
        AppointmentStatus.Completed => "Betalt",
        AppointmentStatus.Cancelled => "Aflyst",
        AppointmentStatus.LateCancelled => "Aflyst sent",
        AppointmentStatus.NoShow => "Udeblevet",
        AppointmentStatus.Expired => "Udløbet",
        _ => s.ToString(),
    };
}
