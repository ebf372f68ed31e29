/*
 * Exercises AvailabilityEngine's slot search (FindSlots over a date range, TryPlace for one start
 * time), its clock and range helpers, BookingTime, TimeRange, WorkBlock and SegmentPlanner. Input
 * builds an AvailabilityInput with Monday 9–17 opening hours, a 15-minute step, no lead time, a
 * 60-day horizon, the "fewest" strategy and one 30-minute active service, and PlanFor returns the
 * same plan for every request. Each test overrides only the field it probes. All instants are UTC,
 * and local 9:00 on Monday 5 January is 8:00 UTC.
 */
using Pos.Domain.Booking;
using Pos.Domain.Entities;
using Pos.Domain.Ui;

namespace Pos.Domain.Tests;

/// <summary>Slot search, time helpers and service planning.</summary>
public class BookingAvailabilityTests
{
    static readonly TimeZoneInfo Cph = BookingTime.Zone;
    static readonly Guid Item = Guid.NewGuid();
    static readonly Guid Anna = Guid.NewGuid(), Bo = Guid.NewGuid();

    // Monday 5 January 2026; Copenhagen is UTC+1 in winter.
    static DateTime Utc(int day, int hour, int minute = 0) => new(2026, 1, day, hour, minute, 0, DateTimeKind.Utc);
    static readonly DateOnly Monday = new(2026, 1, 5);

    /// <summary>
    /// The staff member works all day on every weekday, so only busy ranges, absences or shop hours
    /// can block a start.
    /// </summary>
    static StaffAvailability Staff(Guid id, int sort = 0, params TimeRange[] busy) => new()
    {
        StaffId = id, SortOrder = sort, Busy = busy,
        Working = Enumerable.Range(1, 7).Select(d => new WorkBlock(d, 0, 1440)).ToList(),
    };

    static AvailabilityInput Input(IReadOnlyList<StaffAvailability> staff, ShopHours? hours = null,
        IReadOnlyList<ServiceRequest>? services = null, ServicePlan? plan = null, string strategy = "fewest",
        int step = 15, int lead = 0, int horizon = 60, DateTime? now = null, IReadOnlyList<ResourceAvailability>? resources = null)
    {
        plan ??= SegmentPlanner.Plan(new ServiceSpec(Item, [new SegmentSpec(SegmentKind.Active, 30)]));
        return new AvailabilityInput
        {
            TimeZone = Cph,
            Hours = hours ?? new ShopHours([(1, 9 * 60, 17 * 60)]),
            NowUtc = now ?? Utc(1, 0),
            StepMin = step, LeadMin = lead, HorizonDays = horizon, AnyStaffStrategy = strategy,
            Staff = staff, Resources = resources ?? [],
            Services = services ?? [new ServiceRequest(Item)],
            PlanFor = (_, _) => plan,
        };
    }

    [Fact]
    public void FindSlotsCountsTheGridFromLocalMidnight()
    {
        // Opening is 9:07–10:00 local. On a 15-minute grid counted from local midnight, the first
        // start is 9:15 local (8:15 UTC), 9:30 ends exactly at closing, and 9:45 would run past
        // it.
        var input = Input([Staff(Anna)], new ShopHours([(1, 9 * 60 + 7, 10 * 60)]));
        var slots = AvailabilityEngine.FindSlots(input, Monday, Monday);
        Assert.Equal([Utc(5, 8, 15), Utc(5, 8, 30)], slots.Select(s => s.StartUtc));
        Assert.Equal(Utc(5, 9), slots[1].EndUtc);
        Assert.Equal(new PlacedAllocation(0, Anna, null, Utc(5, 8, 30), Utc(5, 9), "Active"), slots[1].Allocations.Single());
        // maxPerDay cuts the day to its first slot, and an end date before the start date returns
        // nothing.
        Assert.Single(AvailabilityEngine.FindSlots(input, Monday, Monday, maxPerDay: 1));
        Assert.Empty(AvailabilityEngine.FindSlots(input, Monday, Monday.AddDays(-1)));
    }

    [Fact]
    public void TryPlaceHonoursLeadTimeHorizonAndOpeningHours()
    {
        // 120 minutes of lead time from 7:00 UTC puts the earliest start at 9:00 UTC.
        var input = Input([Staff(Anna)], lead: 120, horizon: 1, now: Utc(5, 7));
        Assert.Null(AvailabilityEngine.TryPlace(input, Utc(5, 8, 45)));             // inside the lead time
        Assert.NotNull(AvailabilityEngine.TryPlace(input, Utc(5, 9)));
        // With the lead time and horizon switched off, 8:00 UTC (local opening) is accepted.
        Assert.NotNull(AvailabilityEngine.TryPlace(input, Utc(5, 8), enforceLeadAndHorizon: false));
        // 15:45 UTC is 16:45 local, and 30 minutes later is past the 17:00 close.
        Assert.Null(AvailabilityEngine.TryPlace(input, Utc(5, 15, 45)));            // runs past closing
        var far = Input([Staff(Anna)], horizon: 6, now: Utc(1, 12));
        Assert.NotNull(AvailabilityEngine.TryPlace(far, Utc(5, 9)));
        // From 1 January 12:00, a 3-day horizon ends before 5 January, whereas 6 days reaches it.
        Assert.Null(AvailabilityEngine.TryPlace(Input([Staff(Anna)], horizon: 3, now: Utc(1, 12)), Utc(5, 9)));
    }

    [Fact]
    public void AnySpecialistFollowsStrategyAndNamedStaffHasNoFallback()
    {
        var anna = Staff(Anna, sort: 2);
        var bo = Staff(Bo, sort: 1, new TimeRange(Utc(5, 12), Utc(5, 13)));
        // "priority" chooses the lower SortOrder, which is Bo; the default "fewest" picks Anna,
        // who has no busy ranges, while Bo has one.
        Assert.Equal(Bo, AvailabilityEngine.TryPlace(Input([anna, bo], strategy: "priority"), Utc(5, 9))!.Services[0].StaffId);
        Assert.Equal(Anna, AvailabilityEngine.TryPlace(Input([anna, bo]), Utc(5, 9))!.Services[0].StaffId);
        // Bo is busy at 12:00 UTC: a request for him alone gives nothing, "any" falls to Anna.
        Assert.Null(AvailabilityEngine.TryPlace(Input([anna, bo], services: [new ServiceRequest(Item, Bo)]), Utc(5, 12)));
        // With Bo busy, an "any" request falls back to Anna, unlike the request naming Bo.
        Assert.Equal(Anna, AvailabilityEngine.TryPlace(Input([anna, bo], strategy: "priority"), Utc(5, 12))!.Services[0].StaffId);
        var absent = new StaffAvailability { StaffId = Anna, Working = anna.Working, Absences = [new TimeRange(Utc(5, 0), Utc(6, 0))] };
        // A whole-day absence blocks every start, even inside working hours.
        Assert.Null(AvailabilityEngine.TryPlace(Input([absent]), Utc(5, 9)));
        var offWork = new StaffAvailability { StaffId = Anna, Working = [new WorkBlock(1, 9 * 60, 10 * 60)] };
        // The working block is 8–9 UTC, so a 30-minute service from 8:45 runs past it.
        Assert.Null(AvailabilityEngine.TryPlace(Input([offWork]), Utc(5, 8, 45)));
    }

    [Fact]
    public void SameStaffCarriesOnAfterBothBuffers()
    {
        // The plan adds a 5-minute buffer before and a 10-minute buffer after the service.
        var plan = SegmentPlanner.Plan(new ServiceSpec(Item, [new SegmentSpec(SegmentKind.Active, 30)], BufferBeforeMin: 5, BufferAfterMin: 10));
        var input = Input([Staff(Anna)], services: [new ServiceRequest(Item, Anna), new ServiceRequest(Item, Anna)], plan: plan);
        var slot = AvailabilityEngine.TryPlace(input, Utc(5, 9))!;
        // The second service starts at 9:45: 9:00 + 30 active + 10 after + 5 before.
        Assert.Equal([Utc(5, 9), Utc(5, 9, 45)], slot.Services.Select(s => s.Start));
        // EndUtc is the end of the last active segment (9:45 + 30), not of its trailing buffer.
        Assert.Equal(Utc(5, 10, 15), slot.EndUtc);
        // Each service gives three allocations: buffer, active, buffer.
        Assert.Equal(6, slot.Allocations.Count);
    }

    [Fact]
    public void ResourceIsTheFirstFreeBySortOrder()
    {
        var chairType = Guid.NewGuid();
        Guid first = Guid.NewGuid(), second = Guid.NewGuid();
        var plan = SegmentPlanner.Plan(new ServiceSpec(Item, [new SegmentSpec(SegmentKind.Active, 30, chairType)]));
        ResourceAvailability Chair(Guid id, int sort, params TimeRange[] busy) => new() { ResourceId = id, ResourceTypeId = chairType, SortOrder = sort, Busy = busy };
        // The chairs are listed in reverse order, so SortOrder, not list order, decides. The first
        // chair is busy 9–10 UTC.
        var input = Input([Staff(Anna)], plan: plan, resources: [Chair(second, 2), Chair(first, 1, new TimeRange(Utc(5, 9), Utc(5, 10)))]);
        Assert.Equal(first, AvailabilityEngine.TryPlace(input, Utc(5, 8))!.Allocations.Single(a => a.ResourceId != null).ResourceId);
        Assert.Equal(second, AvailabilityEngine.TryPlace(input, Utc(5, 9))!.Allocations.Single(a => a.ResourceId != null).ResourceId);
        var busyBoth = Input([Staff(Anna)], plan: plan, resources: [Chair(first, 1, new TimeRange(Utc(5, 9), Utc(5, 10)))]);
        // With its only chair busy, the service cannot be placed, even though the staff member is
        // free.
        Assert.Null(AvailabilityEngine.TryPlace(busyBoth, Utc(5, 9)));
    }

    [Fact]
    public void OvernightShiftCountsOnBothSidesOfMidnight()
    {
        // Open Monday 20:00 to 02:00; 00:30 on Tuesday is 23:30 UTC on Monday.
        var late = new ShopHours([(1, 20 * 60, 26 * 60)]);
        var oneBlock = new StaffAvailability { StaffId = Anna, Working = [new WorkBlock(1, 20 * 60, 26 * 60)] };
        // 00:30 Tuesday local still falls inside Monday's period, which closes at 26:00 (02:00
        // Tuesday).
        Assert.NotNull(AvailabilityEngine.TryPlace(Input([oneBlock], late), Utc(5, 23, 30)));
        // The buffer after a 23:15 service runs into Tuesday's half of a split shift.
        var split = new StaffAvailability { StaffId = Anna, Working = [new WorkBlock(1, 20 * 60, 24 * 60), new WorkBlock(2, 0, 2 * 60)] };
        var buffered = SegmentPlanner.Plan(new ServiceSpec(Item, [new SegmentSpec(SegmentKind.Active, 30)], BufferAfterMin: 30));
        // Starting at 23:15 local, the active segment ends at 23:45 and the 30-minute buffer ends
        // at 00:15 Tuesday local, which is 23:15 UTC.
        Assert.Equal(Utc(5, 23, 15), AvailabilityEngine.TryPlace(Input([split], late, plan: buffered), Utc(5, 22, 15))!.Allocations[^1].End);
    }

    [Fact]
    public void SpringForwardDaySkipsTheMissingHour()
    {
        // Sunday 29 March 2026: 02:00 local jumps to 03:00.
        var input = Input([Staff(Anna)], new ShopHours([(7, 60, 4 * 60)]), step: 60, now: new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc));
        var slots = AvailabilityEngine.FindSlots(input, new DateOnly(2026, 3, 29), new DateOnly(2026, 3, 29));
        // The starts are 01:00 local before the jump (00:00 UTC) and 03:00 local after it (01:00
        // UTC). DateTime equality ignores Kind, so unspecified-kind expectations match UTC
        // results.
        Assert.Equal([new DateTime(2026, 3, 29, 0, 0, 0), new DateTime(2026, 3, 29, 1, 0, 0)], slots.Select(s => s.StartUtc));
    }

    [Fact]
    public void TimeHelpersConvertCopenhagenClock()
    {
        // 02:30 local does not exist on that day and comes out as 01:00 UTC, which is 03:00 local
        // summer time.
        Assert.Equal(new DateTime(2026, 3, 29, 1, 0, 0), AvailabilityEngine.ToUtc(new DateTime(2026, 3, 29, 2, 30, 0), Cph));
        Assert.Equal(Utc(5, 8, 30), AvailabilityEngine.ToUtc(Monday, 9 * 60 + 30, Cph));
        // In July Copenhagen is UTC+2.
        Assert.Equal(new DateTime(2026, 7, 1, 12, 0, 0), AvailabilityEngine.ToLocal(new DateTime(2026, 7, 1, 10, 0, 0), Cph));
        Assert.Equal(new DateOnly(2026, 1, 6), AvailabilityEngine.LocalDate(Utc(5, 23, 30), Cph));
        var hours = new ShopHours([(1, 20 * 60, 26 * 60), (1, 9 * 60, 12 * 60), (2, 9 * 60, 9 * 60)]);
        // Openings come back sorted; the late period runs to 01:00 UTC on 6 January, and Tuesday's
        // zero-length 9–9 period gives no range.
        Assert.Equal([new TimeRange(Utc(5, 8), Utc(5, 11)), new TimeRange(Utc(5, 19), Utc(6, 1))], AvailabilityEngine.OpeningRanges(hours, Monday, Cph));
        Assert.Empty(AvailabilityEngine.OpeningRanges(hours, Monday.AddDays(1), Cph));
        var staff = new StaffAvailability { Working = [new WorkBlock(1, 9 * 60, 12 * 60), new WorkBlock(1, 12 * 60, 14 * 60), new WorkBlock(1, 15 * 60, 16 * 60, ValidTo: new DateOnly(2026, 1, 4))] };
        // The touching 9–12 and 12–14 blocks merge into one range; the 15–16 block expired on 4
        // January and is left out.
        Assert.Equal([new TimeRange(Utc(5, 8), Utc(5, 13))], AvailabilityEngine.WorkingRanges(staff, Monday, Cph));
        Assert.Equal([new TimeRange(Utc(5, 8), Utc(5, 11))],
            AvailabilityEngine.Merge([new TimeRange(Utc(5, 10), Utc(5, 11)), new TimeRange(Utc(5, 8), Utc(5, 10)), new TimeRange(Utc(5, 12), Utc(5, 9))]));
    }

    [Fact]
    public void BookingTimeAndRangesAndBlocks()
    {
        Assert.Equal(DateTimeKind.Utc, BookingTime.AsUtc(new DateTime(2026, 1, 5, 9, 0, 0)).Kind);
        Assert.Equal(9, BookingTime.AsUtc(new DateTime(2026, 1, 5, 9, 0, 0)).Hour);
        // The spring-forward day spans 23 hours in UTC, from 23:00 to 22:00.
        Assert.Equal((new DateTime(2026, 3, 28, 23, 0, 0), new DateTime(2026, 3, 29, 22, 0, 0)), BookingTime.DayUtc(new DateOnly(2026, 3, 29)));
        Assert.Equal("onsdag 13. maj kl. 10.15", BookingTime.Danish(new DateTime(2026, 5, 13, 8, 15, 0, DateTimeKind.Utc)));
        Assert.Equal(new DateTime(2026, 5, 13, 8, 15, 0), BookingTime.ToUtc(new DateTime(2026, 5, 13, 10, 15, 0)));
        var morning = new TimeRange(Utc(5, 9), Utc(5, 10));
        // Ranges are half-open, so ranges that only touch do not overlap.
        Assert.False(morning.Overlaps(new TimeRange(Utc(5, 10), Utc(5, 11))));
        Assert.True(morning.Overlaps(new TimeRange(Utc(5, 9, 59), Utc(5, 11))));
        Assert.True(morning.Contains(morning));
        Assert.False(morning.Contains(new TimeRange(Utc(5, 9, 30), Utc(5, 10, 1))));
        var block = new WorkBlock(1, 0, 60, ValidFrom: Monday, ValidTo: Monday.AddDays(7));
        // ValidTo is inclusive, and the block applies only on its weekday, so Tuesday fails.
        Assert.True(block.AppliesOn(Monday.AddDays(7)));
        Assert.False(block.AppliesOn(Monday.AddDays(14)));
        Assert.False(block.AppliesOn(Monday.AddDays(1)));
        Assert.Equal(7, ShopHours.IsoDay(new DateOnly(2026, 1, 4)));
    }

    [Fact]
    public void PlanScalesStaffedSegmentsAndAddsBuffers()
    {
        var rt = Guid.NewGuid();
        var spec = new ServiceSpec(Item, [new SegmentSpec(SegmentKind.Active, 30, rt), new SegmentSpec(SegmentKind.Processing, 20), new SegmentSpec(SegmentKind.Blocked, 15)], 10, 5);
        // 150 percent scales staffed segments only: Active 30 becomes 45, Blocked 15 becomes 22.5
        // rounded to 23, and Processing stays 20.
        var plan = SegmentPlanner.Plan(spec, 150);
        Assert.Equal(
            [new PlannedSegment(-10, 10, "Buffer", true, rt), new PlannedSegment(0, 45, "Active", true, rt), new PlannedSegment(45, 20, "Processing", false, null),
             new PlannedSegment(65, 23, "Blocked", true, null), new PlannedSegment(88, 5, "Buffer", true, null)],
            plan.Segments);
        // The client duration is 45+20+23 = 88, and the buffers sit outside it at offset -10 and
        // 88.
        Assert.Equal((88, 10, 5), (plan.ClientDurationMin, plan.BufferBeforeMin, plan.BufferAfterMin));
        // A 0-minute extension is raised to 1 minute, and the after-buffer moves to 89.
        var extended = SegmentPlanner.Extend(plan, [new SegmentSpec(SegmentKind.Processing, 0)]);
        Assert.Equal([new PlannedSegment(88, 1, "Processing", false, null), new PlannedSegment(89, 5, "Buffer", true, null)], extended.Segments.Skip(4));
        Assert.Equal(89, extended.ClientDurationMin);
        // Extending with no segments returns the same plan instance.
        Assert.Same(plan, SegmentPlanner.Extend(plan, []));
        Assert.Throws<ArgumentException>(() => SegmentPlanner.Plan(new ServiceSpec(Item, [])));
    }

    [Fact]
    public void PlannerRulesAndValidation()
    {
        // 85 percent of 45 is 38.25, which gives 38; 1000 percent of 10 is capped at 40, and 10
        // percent of 1 is kept at 1.
        Assert.Equal(38, SegmentPlanner.Scale(45, 85));
        Assert.Equal(40, SegmentPlanner.Scale(10, 1000));
        Assert.Equal(1, SegmentPlanner.Scale(1, 10));
        // A null percentage falls back to the second argument, or to 100 when both are null.
        Assert.Equal(90, SegmentPlanner.DurationPct(null, 90));
        Assert.Equal(100, SegmentPlanner.DurationPct(null, null));
        Assert.Equal(30000, SegmentPlanner.Price(20000, 30000, null));
        Assert.Equal(25000, SegmentPlanner.Price(20000, 30000, 25000));
        Assert.Equal("Processing", AllocationKinds.Of(SegmentKind.Processing));
        // Undeclared segment kinds map to "Active".
        Assert.Equal("Active", AllocationKinds.Of((SegmentKind)9));
        // 600 minutes per segment and 720 in total are the inclusive limits.
        Assert.Empty(SegmentPlanner.Validate([new SegmentSpec(SegmentKind.Active, 600), new SegmentSpec(SegmentKind.Processing, 120)], 0, 120));
        Assert.Equal(
            ["Hvert forløb skal vare 1–600 minutter.", "En behandling kan ikke starte med virketid.", "En behandling må højst vare 12 timer.", "Buffer før og efter skal være 0–120 minutter."],
            SegmentPlanner.Validate([new SegmentSpec(SegmentKind.Processing, 0), new SegmentSpec(SegmentKind.Active, 721)], -1, 0));
        Assert.Equal(["Tilføj mindst ét forløb."], SegmentPlanner.Validate([], 0, 0));
        Assert.Equal(["Højst 12 forløb pr. behandling."], SegmentPlanner.Validate(Enumerable.Repeat(new SegmentSpec(SegmentKind.Active, 1), 13).ToList(), 0, 0));
    }
}
