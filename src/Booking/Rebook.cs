namespace Pos.Domain.Booking;

/// <summary>The book-the-next-visit prompt: every visit suggests the next one.</summary>
public static class Rebook
{
    /// <summary>The shortest of the services' recommendations on a booking, in weeks — nails
    /// every four weeks and massage every eight gives four weeks, because rebooking follows
    /// the faster cycle. Null for services with no recommendation.</summary>
    public static int? RecommendedWeeks(IEnumerable<int?> serviceWeeks)
    {
        // Zero, negative and null recommendations are ignored rather than producing a zero-week
        // suggestion.
        var weeks = serviceWeeks.Where(w => w is > 0).Select(w => w!.Value).ToList();
        return weeks.Count == 0 ? null : weeks.Min();
    }

    /// <summary>Where to search: the visit date plus the recommendation, or today without
    /// one — the search never goes into the past.</summary>
    public static DateOnly SearchFrom(DateOnly visitDate, int? weeks, DateOnly today)
    {
        var target = weeks is > 0 ? visitDate.AddDays(7 * weeks.Value) : today;
        // A recommendation that lands in the past, for an old visit, is moved forward to today.
        return target < today ? today : target;
    }
}
