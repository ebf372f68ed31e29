using System.Globalization;

namespace Pos.Domain.Booking;

/// <summary>
/// All datetimes are stored as UTC. The business deals in Copenhagen
/// time — dates, slots and opening hours are all keyed to the local day.
/// </summary>
public static class BookingTime
{
    // "Europe/Copenhagen" on Linux, the Windows alias otherwise. If neither
    // can be resolved the host machine's local zone is used.
    private static readonly Lazy<TimeZoneInfo> Copenhagen = new(() =>
    {
        // The IANA id is tried first; the Windows id is the fallback on hosts without IANA zone
        // ids.
        foreach (var id in new[] { "Europe/Copenhagen", "Romance Standard Time" })
        {
            try { return TimeZoneInfo.FindSystemTimeZoneById(id); }
            catch (TimeZoneNotFoundException) { continue; }
            catch (InvalidTimeZoneException) { continue; }
        }
        // Falling back to the machine zone means times can be off if the host is not set to Danish
        // time.
        return TimeZoneInfo.Local;
    });

    public static TimeZoneInfo Zone => Copenhagen.Value;

    /// <summary>
    /// A datetime in whatever shape the caller has, as UTC.
    /// A local time is converted; an UNSPECIFIED one is ASSUMED to already
    /// be UTC (tag it, do not convert it — it almost certainly is not
    /// local in this domain).
    /// </summary>
    public static DateTime AsUtc(DateTime t) => t.Kind switch
    {
        DateTimeKind.Utc => t,
        DateTimeKind.Local => t.ToUniversalTime(),
        _ => DateTime.SpecifyKind(t, DateTimeKind.Utc),
    };

    public static DateTime ToLocal(DateTime utc) => AvailabilityEngine.ToLocal(utc, Zone);
    public static DateTime ToUtc(DateTime local) => AvailabilityEngine.ToUtc(local, Zone);
    public static DateOnly LocalDate(DateTime utc) => AvailabilityEngine.LocalDate(utc, Zone);

    /// <summary>
    /// The UTC window [from, to) covering one Copenhagen calendar day.
    /// </summary>
    public static (DateTime From, DateTime To) DayUtc(DateOnly date) => (
        AvailabilityEngine.ToUtc(date, 0, Zone),
        AvailabilityEngine.ToUtc(date.AddDays(1), 0, Zone));

    /// <summary>For mail and SMS: "mandag 13. maj kl. 10.15", in local time.</summary>
    public static string Danish(DateTime utc) =>
        ToLocal(utc).ToString("dddd d. MMMM 'kl.' HH.mm", CultureInfo.GetCultureInfo("da-DK"));
}
