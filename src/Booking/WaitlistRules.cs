using Pos.Domain.Entities;

namespace Pos.Domain.Booking;

/// <summary>The pure part of the waitlist — which entries an opening reaches, and the
/// words of the message — so a test can hold the matching to account without a database
/// or a gateway.</summary>
public static class WaitlistRules
{
    /// <summary>
    /// MaxDays bounds the length of a waitlist period; MaxNotifications caps the messages per
    /// entry.
    /// </summary>
    public const int MaxNotifications = 5, MaxDays = 90, MaxOpenPerPhone = 3, RetentionDays = 30;
    public const string ConsentTextVersion = "waitlist-1";

    /// <summary>The message to a waiting client: the freed time and services, and either the
    /// booking link or the salon's phone number.</summary>
    public static string SmsText(string shopName, DateTime slotUtc, string services, string? link, string? shopPhone)
    {
        // A salon with no web address gets a number instead.
        var how = !string.IsNullOrWhiteSpace(link) ? " Book her: " + link
            : string.IsNullOrWhiteSpace(shopPhone) ? "" : " Ring " + shopPhone + " for at booke.";
        // No link and no phone leaves the how-to-book part empty, and the message still goes out.
        return $"{shopName}: En tid er blevet ledig {BookingTime.Danish(slotUtc)} ({services}). Tiden holdes ikke – først til mølle.{how} Du får beskeden, fordi du står på ventelisten.";
    }

    /// <summary>
    /// With five messages at most and four hours between them, one entry is notified over at least
    /// sixteen hours.
    /// </summary>
    public static readonly TimeSpan MinGap = TimeSpan.FromHours(4);

    /// <summary>Morgen/eftermiddag/aften som minutter efter midnat: morgen før kl. 12,
    /// eftermiddag kl. 12–17, aften fra kl. 17.</summary>
    public static (int? Earliest, int? Latest) DayPart(string? part) => part switch
    {
            "morning"   => (null, 12 * 60),
            "afternoon" => (12 * 60, 17 * 60),
            "evening"   => (17 * 60, null),
            _           => (null, null),
        };

    /// <summary>
    /// Minute bounds run 0–1440, so 1440 can stand for the end of the day as an exclusive upper
    /// limit.
    /// </summary>
    public static List<string> Validate(DateOnly from, DateOnly to, int? earliest, int? latest, DateOnly today)
    {
        var problems = new List<string>();
        if (to < from) problems.Add("Slutdatoen skal ligge efter startdatoen.");
        if (to < today) problems.Add("Perioden er allerede slut.");
        // The span is the difference in days: from the 1st to the 91st of a period is 90 and is
        // accepted.
        if (to.DayNumber - from.DayNumber > MaxDays) problems.Add($"Vælg højst {MaxDays} dage.");
        if (earliest is < 0 or > 1440 || latest is < 0 or > 1440) problems.Add("Ugyldigt tidsrum.");
        if (earliest is { } a && latest is { } b && b <= a)
            problems.Add("Tidsrummet skal slutte efter det starter.");
        return problems;
    }

    /// <summary>Does a freed slot suit this entry? Local time, whole days inclusive.</summary>
    public static bool Fits(DateTime slotLocal, DateOnly from, DateOnly to, int? earliest, int? latest)
    {
        var day = DateOnly.FromDateTime(slotLocal);
        if (day < from || day > to) return false;
        var minute = slotLocal.Hour * 60 + slotLocal.Minute;
        if (earliest is { } a && minute < a) return false;
        // The latest bound is exclusive and the earliest inclusive, which matches DayPart's 12:00
        // split: noon counts as afternoon.
        return latest is not { } b || minute < b;
    }

    /// <summary>At most <c>MaxNotifications</c> messages per entry, and at least
    /// <c>MinGap</c> between two of them.</summary>
    public static bool CanNotify(DateTime? lastNotifiedUtc, int count, DateTime nowUtc)
        => count < MaxNotifications && (lastNotifiedUtc is null || nowUtc - lastNotifiedUtc.Value >= MinGap);

    /// <summary>An entry has expired once its last day has passed in local time.</summary>
    public static bool IsExpired(DateOnly to, DateTime nowUtc) => BookingTime.LocalDate(nowUtc) > to;

    /// <summary>
    /// Unknown statuses show their enum name instead of throwing.
    /// </summary>
    public static string Label(WaitlistStatus s) => s switch
    {
        WaitlistStatus.Waiting => "Venter",
        WaitlistStatus.Notified => "Besked sendt",
        WaitlistStatus.Booked => "Booket",
        WaitlistStatus.Expired => "Udløbet",
        WaitlistStatus.Cancelled => "Slettet",
        _ => s.ToString(),
    };
}
