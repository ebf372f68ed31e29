namespace Pos.Domain.Ui;

/// <summary>
/// The shop's weekly opening periods: an ISO weekday (1 = Monday … 7 = Sunday) with open and
/// close as minutes of the local day. A close past 1440 runs into the next day.
/// </summary>
public sealed record ShopHours(IReadOnlyList<(int Weekday, int OpenMin, int CloseMin)> Periods)
{
    public static int IsoDay(DateOnly date) => date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;

    /// <summary>The day's openings as local clock times on that date, ascending; none when closed.</summary>
    public List<(DateTime Open, DateTime Close)> OpeningsOn(DateOnly date)
    {
        var midnight = date.ToDateTime(TimeOnly.MinValue);
        return Periods.Where(p => p.Weekday == IsoDay(date))
                      .OrderBy(p => p.OpenMin)
                      .Select(p => (midnight.AddMinutes(p.OpenMin), midnight.AddMinutes(p.CloseMin)))
                      .ToList();
    }
}
