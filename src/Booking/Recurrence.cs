namespace Pos.Domain.Booking;

/// <summary>When a series repeats. Weekly only: every N weeks, either a fixed number of
/// visits or a date to stop.</summary>
public sealed record RecurrenceRule(int EveryWeeks, int? Count, DateOnly? Until)
{
    /// <summary>
    /// This also caps the loop in Occurrences when Until reaches further than 52 visits away.
    /// </summary>
    public const int MaxOccurrences = 52;
    public const int MaxEveryWeeks = 26;

    public List<string> Validate(DateOnly firstDate)
    {
        var problems = new List<string>();
        if (EveryWeeks < 1 || EveryWeeks > MaxEveryWeeks) problems.Add($"Gentag hver 1–{MaxEveryWeeks}. uge.");
        if (Count is null && Until is null) problems.Add("Vælg et antal gange eller en slutdato.");
        if (Count is { } c && (c < 1 || c > MaxOccurrences)) problems.Add($"Vælg 1–{MaxOccurrences} gange.");
        // Until must be strictly later than the first visit; an Until on the same day is rejected.
        if (Until is { } u && u <= firstDate) problems.Add("Slutdatoen skal ligge efter den første tid.");
        return problems;
    }
}

public static class Recurrence
{
    /// <summary>Every start of a series after the first, all in local time and converted
    /// once at the end — a 10:00 visit stays 10:00 on the wall in January and in July.</summary>
    public static List<DateTime> Occurrences(DateTime firstStartUtc, RecurrenceRule rule, TimeZoneInfo zone)
    {
        // All the arithmetic happens on local wall time, so a series keeps its hour across
        // daylight-saving changes.
        var first = AvailabilityEngine.ToLocal(DateTime.SpecifyKind(firstStartUtc, DateTimeKind.Utc), zone);
        var day = DateOnly.FromDateTime(first);
        var minute = first.Hour * 60 + first.Minute;
        // An invalid rule yields no occurrences at all, never a partial series.
        if (rule.Validate(day).Count > 0) return [];

        var result = new List<DateTime>();
        // The first visit itself is excluded (n starts at 1), so Count is the number of repeats
        // after it.
        for (var n = 1; result.Count < RecurrenceRule.MaxOccurrences; n++)
        {
            if (rule.Count is { } c && result.Count >= c) break;
            // Each date is computed from the first day, not from the previous one, so no drift
            // builds up. Example: with every 2 weeks, n=3 lands 42 days after the first.
            var next = day.AddDays(7 * rule.EveryWeeks * n);
            // Until is inclusive: a visit landing exactly on that date is still added.
            if (rule.Until is { } u && next > u) break;
            result.Add(AvailabilityEngine.ToUtc(next, minute, zone));
        }
        return result;
    }

    public static List<DateTime> Occurrences(DateTime firstStartUtc, RecurrenceRule rule)
        => Occurrences(firstStartUtc, rule, BookingTime.Zone);

    /// <summary>Which of a series one edit reaches, in order of start.</summary>
    public static List<T> InScope<T>(IEnumerable<T> series, T chosen, Func<T, DateTime> start, SeriesScope scope) where T : class
    {
        // The chosen item is matched by reference, which is why T is constrained to a class.
        var ordered = series.OrderBy(start).ToList();
        return scope switch
        {
            SeriesScope.ThisAndFuture => [.. ordered.Where(x => ReferenceEquals(x, chosen)
                || start(x) >= start(chosen))],
            SeriesScope.All => ordered,
            _ => [.. ordered.Where(x => ReferenceEquals(x, chosen))],
        };
    }

    /// <summary>One visit moved, the rest follow by the same distance — every 6 weeks on
    /// Tuesdays moved to Thursday, not a week later. Day of week and time of day both
    /// travel with it, in the salon's wall clock.</summary>
    public static DateTime Shift(DateTime startUtc, DateTime chosenOldUtc, DateTime chosenNewUtc, TimeZoneInfo zone)
    {
        var oldLocal = AvailabilityEngine.ToLocal(DateTime.SpecifyKind(chosenOldUtc, DateTimeKind.Utc), zone);
        var newLocal = AvailabilityEngine.ToLocal(DateTime.SpecifyKind(chosenNewUtc, DateTimeKind.Utc), zone);
        // Day and minute offsets are measured apart in local time, so a moved visit shifts by
        // calendar days, not by a fixed number of hours.
        var dayDelta = DateOnly.FromDateTime(newLocal).DayNumber - DateOnly.FromDateTime(oldLocal).DayNumber;
        var minuteDelta = newLocal.Hour * 60 + newLocal.Minute
                        - (oldLocal.Hour * 60 + oldLocal.Minute);
        var local = AvailabilityEngine.ToLocal(DateTime.SpecifyKind(startUtc, DateTimeKind.Utc), zone);
        // The minute may fall outside 0–1439 when the time of day moves past midnight; ToUtc
        // receives it as it is.
        var minute = local.Hour * 60 + local.Minute + minuteDelta;
        return AvailabilityEngine.ToUtc(DateOnly.FromDateTime(local).AddDays(dayDelta), minute, zone);
    }
}
