using Pos.Domain.Ui;

namespace Pos.Domain.Booking;

/// Finds online-booking slots by trial placement of the requested services.
/// Candidate start times run through each opening on a grid of StepMin minutes (local clock).
/// For each candidate the services are placed in order: each starts where the client's part
/// of the previous one ends (plus the follow-up and lead-in buffers when the same staff
/// member continues), on the first staff member that can take it. A request for a concrete
/// staff member is placed on that person only (no fallback).
public static class AvailabilityEngine
{
    public static DateTime ToUtc(DateTime local, TimeZoneInfo tz)
    {
        // Unspecified kind makes the conversion treat the value as clock time in tz, whatever kind
        // the caller passed.
        local = DateTime.SpecifyKind(local, DateTimeKind.Unspecified);
        // A local time swallowed by a spring-forward gap doesn't exist — move past it.
        int guard = 0;
        while (tz.IsInvalidTime(local) && guard++ < 180) local = local.AddMinutes(1);
        // The loop walks forward at most 180 minutes, so a gap longer than three hours still
        // reaches the conversion as an invalid time.
        return TimeZoneInfo.ConvertTimeToUtc(local, tz);
    }

    public static DateTime ToUtc(DateOnly date, int minutes, TimeZoneInfo tz)
        => ToUtc(date.ToDateTime(TimeOnly.MinValue).AddMinutes(minutes), tz);

    public static DateTime ToLocal(DateTime utc, TimeZoneInfo tz)
        => TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), tz);

    public static DateOnly LocalDate(DateTime utc, TimeZoneInfo tz)
        => DateOnly.FromDateTime(ToLocal(utc, tz));

    /// A day's opening(s) as UTC ranges.
    public static List<TimeRange> OpeningRanges(ShopHours hours, DateOnly date, TimeZoneInfo tz)
        => hours.OpeningsOn(date).Select(o => new TimeRange(ToUtc(o.Open, tz), ToUtc(o.Close, tz)))
                                 .Where(r => r.End > r.Start).ToList();

    public static List<TimeRange> WorkingRanges(StaffAvailability s, DateOnly date, TimeZoneInfo tz) => Merge(
        s.Working.Where(w => w.AppliesOn(date) && w.EndMin > w.StartMin)
                 .Select(w => new TimeRange(ToUtc(date, w.StartMin, tz), ToUtc(date, w.EndMin, tz))));

    /// Union of overlapping/adjacent ranges, sorted by start.
    public static List<TimeRange> Merge(IEnumerable<TimeRange> ranges)
    {
        // Empty and reversed ranges are dropped first, so they never stretch a neighbour.
        var sorted = ranges.Where(r => r.End > r.Start).OrderBy(r => r.Start).ToList();
        var merged = new List<TimeRange>();
        // Touching ranges join too: 09:00–12:00 and 12:00–13:00 become 09:00–13:00, because the
        // test is Start <= previous End.
        foreach (var r in sorted)
            if (merged.Count > 0 && r.Start <= merged[^1].End)
                merged[^1] = new TimeRange(merged[^1].Start, r.End > merged[^1].End ? r.End : merged[^1].End);
            else merged.Add(r);
        return merged;
    }

    /// Every bookable slot in the inclusive date range, ascending by start.
    public static List<Slot> FindSlots(AvailabilityInput input, DateOnly from, DateOnly to, int maxPerDay = 500)
    {
        var all = new List<Slot>();
        if (input.Services.Count == 0 || to < from) return all;
        // The grid is never finer than 5 minutes, so a StepMin of 0 or below cannot loop forever.
        int step = Math.Max(5, input.StepMin);
        for (var day = from; day <= to; day = day.AddDays(1))
        {
            // On a fall-back day two local times can map to one UTC instant; the set tries each
            // instant once per day.
            var seenToday = new HashSet<DateTime>();
            // maxPerDay counts found slots across all of the day's openings, not tries.
            int taken = 0;
            foreach (var (open, close) in input.Hours.OpeningsOn(day))
            {
                var dayStart = day.ToDateTime(TimeOnly.MinValue);
                var offset = (open - dayStart).TotalMinutes;
                // Grid points count from local midnight, not from the opening: open 09:07 with
                // step 15 gives 555/15 = 37 rounded up, so the first candidate is 09:15.
                var minute = (int)Math.Ceiling(offset / step) * step; // first grid point in open time
                while (dayStart.AddMinutes(minute) < close && taken < maxPerDay)
                {
                    var g = dayStart.AddMinutes(minute);
                    // Local times inside a spring-forward gap are skipped here rather than
                    // shifted, so no later grid point gets tried twice.
                    if (!input.TimeZone.IsInvalidTime(g))
                    {
                        var candidate = ToUtc(g, input.TimeZone);
                        if (seenToday.Add(candidate))
                        {
                            var slot = TryPlace(input, candidate);
                            if (slot is not null) { all.Add(slot); taken++; }
                        }
                    }
                    // The step is taken even when the time is skipped or taken, so the grid
                    // spacing holds.
                    minute += step;
                }
            }
        }
        return all;
    }

    /// The placement of all requested services starting at startUtc, or null when they don't
    /// fit (used by FindSlots and by the booking engine to book a chosen slot).
    public static Slot? TryPlace(AvailabilityInput input, DateTime startUtc, bool enforceLeadAndHorizon = true)
    {
        var tz = input.TimeZone;
        startUtc = BookingTime.AsUtc(startUtc);
        if (enforceLeadAndHorizon)
        {
            // A negative LeadMin counts as zero, never as permission to book in the past.
            if (startUtc < input.NowUtc.AddMinutes(Math.Max(0, input.LeadMin))) return null; // too soon
            // The horizon counts whole local days, so every time on the last allowed date passes,
            // whatever the hour.
            if (LocalDate(startUtc, tz) > LocalDate(input.NowUtc, tz).AddDays(input.HorizonDays)) return null; // too far ahead
        }

        var day = LocalDate(startUtc, tz);
        // The previous day's openings are added because an opening that runs past midnight belongs
        // to the day it started.
        var openings = OpeningRanges(input.Hours, day.AddDays(-1), tz)
            .Concat(OpeningRanges(input.Hours, day, tz)).ToList();
        if (openings.Count == 0) return null; // shop closed around here

        // Claims made by earlier services in this same try; a later service cannot reuse a staff
        // member or resource that an earlier one already holds.
        var claimedStaff = new Dictionary<Guid, List<TimeRange>>();
        var claimedResources = new Dictionary<Guid, List<TimeRange>>();
        var placedServices = new List<PlacedService>();
        var allocations = new List<PlacedAllocation>();
        var previousEnd = startUtc;
        Guid? previousStaff = null;
        int previousFollowUpBuffer = 0;

        for (int index = 0; index < input.Services.Count; index++)
        {
            var request = input.Services[index];
            // A concrete staff member — book on them only, no fallback.
            var candidates = request.StaffId is { } fixedStaff
                ? input.Staff.Where(s => s.StaffId == fixedStaff).ToList()
                : OrderForAny(input, day).ToList();
            var chosen = false;
            foreach (var staff in candidates)
            {
                var plan = input.PlanFor(request.ItemId, staff.StaffId);
                if (plan is null) continue;
                var extendedPlan = SegmentPlanner.Extend(plan, request.AddOnSegments);
                // Buffers only apply when the same person carries on; a different staff member
                // starts right at the client end.
                var lineStart = previousStaff == staff.StaffId
                    ? previousEnd.AddMinutes(previousFollowUpBuffer + extendedPlan.BufferBeforeMin)
                    : previousEnd;
                var placedSections = Fit(input, staff, extendedPlan, lineStart, day, openings,
                    claimedStaff, claimedResources, index);
                if (placedSections is null) continue;

                foreach (var item in placedSections)
                {
                    if (item.StaffId is not null)
                        Claim(claimedStaff, item.StaffId.Value, new TimeRange(item.Start, item.End));
                    if (item.ResourceId is not null)
                        Claim(claimedResources, item.ResourceId.Value, new TimeRange(item.Start, item.End));
                }
                allocations.AddRange(placedSections);
                // The next service follows the client's part only, so staff-only segments after it
                // can overlap the next service on other staff.
                var clientEnd = lineStart.AddMinutes(extendedPlan.ClientDurationMin);
                placedServices.Add(new PlacedService(index, request.ItemId, staff.StaffId, lineStart, clientEnd));
                previousEnd = clientEnd;
                previousStaff = staff.StaffId;
                previousFollowUpBuffer = extendedPlan.BufferAfterMin;
                chosen = true;
                break;
            }
            // All-or-nothing: one service that cannot be placed voids the whole slot, and the
            // claims made so far are dropped with it.
            if (!chosen) return null; // the next booking does not fit
        }

        // End is the last service's client end, not the end of its last allocation.
        return new Slot(placedServices[0].Start, placedServices[^1].End,
                        placedServices, allocations);
    }

    static IEnumerable<StaffAvailability> OrderForAny(AvailabilityInput input, DateOnly day)
    {
        // Any value other than "priority" falls through to least-loaded ordering.
        if (input.AnyStaffStrategy == BookingSettings.Priority)
            return input.Staff.OrderBy(s => s.SortOrder);
        // Least loaded that day (ties by sort order).
        var dayStart = ToUtc(day, 0, input.TimeZone);
        var dayEnd = ToUtc(day.AddDays(1), 0, input.TimeZone);
        var window = new TimeRange(dayStart, dayEnd);
        return input.Staff
            .OrderBy(s => s.Busy.Where(b => b.Overlaps(window)).Sum(b => b.Minutes))
            .ThenBy(s => s.SortOrder);
    }

    static void Claim(Dictionary<Guid, List<TimeRange>> claims, Guid id, TimeRange r)
    {
        if (!claims.TryGetValue(id, out var list)) claims[id] = list = [];
        list.Add(r);
    }

    static bool Free(TimeRange r, IReadOnlyList<TimeRange> busy,
                     Dictionary<Guid, List<TimeRange>> claims, Guid id)
        => !busy.Any(b => b.Overlaps(r))
        && !(claims.TryGetValue(id, out var own) && own.Any(x => x.Overlaps(r)));

    /// Try to seat this service on one staff member (all-or-nothing); null if it can't
    /// be fully placed on this person.
    static List<PlacedAllocation>? Fit(AvailabilityInput input, StaffAvailability staff, ServicePlan plan,
                                       DateTime serviceStart, DateOnly day,
                                       List<TimeRange> openings,
                                       Dictionary<Guid, List<TimeRange>> claimedStaff,
                                       Dictionary<Guid, List<TimeRange>> claimedResources, int index)
    {
        var tz = input.TimeZone;
        var client = new TimeRange(serviceStart, serviceStart.AddMinutes(plan.ClientDurationMin));
        // The client's part has to sit inside one single opening; two back-to-back openings that
        // are not merged do not count.
        if (!openings.Any(o => o.Contains(client))) return null; // sits outside opening hours

        // The staff member's working ranges that day, the day before (a shift that runs past
        // midnight belongs to the day it started) and the next, when the service or a staff
        // segment after the client's part runs past midnight.
        var working = WorkingRanges(staff, day.AddDays(-1), tz);
        working.AddRange(WorkingRanges(staff, day, tz));
        var retainedEnd = serviceStart.AddMinutes(plan.Segments.Select(s => s.EndMin).Append(plan.ClientDurationMin).Max());
        // One tick is taken off so a service ending exactly at midnight stays on the same day.
        if (LocalDate(retainedEnd.AddTicks(-1), tz) != day)
            working.AddRange(WorkingRanges(staff, day.AddDays(1), tz));
        working = Merge(working);

        var placed = new List<PlacedAllocation>();
        foreach (var s in plan.Segments.Where(s => s.NeedsStaff))
        {
            var r = new TimeRange(serviceStart.AddMinutes(s.OffsetMin), serviceStart.AddMinutes(s.EndMin));
            // Each staff segment has to fit inside one merged working range.
            if (!working.Any(w => w.Contains(r))) return null;                // not working then
            if (staff.Absences.Any(a => a.Overlaps(r))) return null;          // absent
            if (!Free(r, staff.Busy, claimedStaff, staff.StaffId)) return null; // busy
            placed.Add(new PlacedAllocation(index, staff.StaffId, null, r.Start, r.End, s.Kind));
        }

        // Each resource requirement group is met by one resource of that type (first by sort
        // order) that is free for all of the group's ranges.
        foreach (var group in plan.Segments.Where(s => s.ResourceTypeId is not null)
                                           .GroupBy(s => s.ResourceTypeId!.Value))
        {
            var ranges = Merge(group.Select(s => new TimeRange(serviceStart.AddMinutes(s.OffsetMin),
                                                              serviceStart.AddMinutes(s.EndMin))));
            // The resource chosen is the first free one by sort order, with no look-ahead, so a
            // later service may fail when a different pick would have let it fit.
            var resource = input.Resources.Where(x => x.ResourceTypeId == group.Key)
                .OrderBy(x => x.SortOrder)
                .FirstOrDefault(x => ranges.All(r => Free(r, x.Busy, claimedResources, x.ResourceId)));
            if (resource is null) return null;
            foreach (var s in group)
                placed.Add(new PlacedAllocation(index, null, resource.ResourceId,
                    serviceStart.AddMinutes(s.OffsetMin), serviceStart.AddMinutes(s.EndMin), s.Kind));
        }
        return placed;
    }
}
