namespace Pos.Domain.Booking;

/// <summary>Whether a client's allergy test still counts for today's treatment, with the
/// margins set per salon.</summary>
public static class PatchTestRule
{
    public const int DefaultValidDays = 182, DefaultMinHours = 48;
    public const int MaxValidDays = 3650, MaxMinHours = 720;
    /// <summary>
    /// Out-of-range or missing settings fall back to the defaults; zero valid days is not allowed,
    /// but zero minimum hours is.
    /// </summary>
    public static int ValidDays(int? setting) => setting is > 0 and <= MaxValidDays ? setting.Value : DefaultValidDays;
    public static int MinHours(int? setting) => setting is >= 0 and <= MaxMinHours ? setting.Value : DefaultMinHours;

    /// <summary>
    /// Both bounds are inclusive: a test exactly minHours before the start, or exactly validDays
    /// old, still counts.
    /// </summary>
    public static bool IsValidFor(DateTime testedAtUtc, DateTime treatmentStartUtc, int validDays, int minHours)
        => testedAtUtc <= treatmentStartUtc.AddHours(-minHours)
        && testedAtUtc.AddDays(validDays) >= treatmentStartUtc;

    /// <summary>Newest valid test first: at least <c>minHours</c> before the treatment and
    /// no older than <c>validDays</c>.</summary>
    public static DateTime? ValidTest(
        IEnumerable<DateTime> testsUtc, DateTime treatmentStartUtc, int validDays, int minHours)
        => testsUtc.Where(t => IsValidFor(t, treatmentStartUtc, validDays, minHours))
            .OrderByDescending(t => t).Cast<DateTime?>().FirstOrDefault();

    /// <summary>Why the desk should stop and think — never a block, only a warning.</summary>
    public static string? Warning(
        string service, IEnumerable<DateTime> testsUtc, DateTime treatmentStartUtc,
        int validDays, int minHours)
    {
        // The sequence is materialised once because it is read several times below.
        var tests = testsUtc.ToList();
        if (ValidTest(tests, treatmentStartUtc, validDays, minHours) is not null) return null;
        DateTime? latest = tests.Count == 0 ? null : tests.Max();
        if (latest is null) return service + " kræver en allergitest. Kunden har ingen registreret.";
        // The too-recent reason is checked first, so a newest test that is too new is reported as
        // such even when older tests exist.
        return latest.Value > treatmentStartUtc.AddHours(-minHours)
            ? $"{service} kræver en allergitest mindst {minHours} timer før. Den seneste er fra {BookingTime.Danish(latest.Value)}."
            : $"{service} kræver en allergitest, der højst er {validDays} dage gammel. Den seneste er fra {BookingTime.Danish(latest.Value)}.";
    }
}
