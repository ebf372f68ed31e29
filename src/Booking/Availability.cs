using Pos.Domain.Ui;

namespace Pos.Domain.Booking;

// ─── Time ────────────────────────────────────────────────────────────────

/// <summary>A half-open interval [Start, End), in UTC.</summary>
public readonly record struct TimeRange(DateTime Start, DateTime End)
{
    public double Minutes => (End - Start).TotalMinutes;

    /// <summary>
    /// The intervals are half-open, so ranges that only touch, such as 10:00–10:30 and 10:30–11:00,
    /// do not overlap.
    /// </summary>
    public bool Overlaps(TimeRange o) => Start < o.End && o.Start < End;
    /// <summary>
    /// A range contains itself, and an empty range at either edge is contained.
    /// </summary>
    public bool Contains(TimeRange o) => Start <= o.Start && o.End <= End;
}

/// <summary>One weekly block on an ISO weekday, in minutes from midnight; it applies on a day
/// only when ValidFrom ≤ date ≤ ValidTo (a null bound is open). <see cref="WorkBlock.AppliesOn"/>.
/// </summary>
public sealed record WorkBlock(int Weekday, int StartMin, int EndMin,
                               DateOnly? ValidFrom = null, DateOnly? ValidTo = null)
{
    /// <summary>
    /// Both validity bounds are inclusive. Weekday uses ISO numbering as given by ShopHours.IsoDay.
    /// </summary>
    public bool AppliesOn(DateOnly date) =>
        ShopHours.IsoDay(date) == Weekday &&
        (ValidFrom is null || date >= ValidFrom) &&
        (ValidTo   is null || date <= ValidTo);
}

// ─── Inputs to the engine ────────────────────────────────────────────────

/// <summary>A staff member's week and their bookings. <see cref="Working"/> are that person's
/// weekly working hours in tenant time; <see cref="Absences"/> and
/// <see cref="Busy"/> are UTC ranges. <see cref="SortOrder"/> is the explicit tie-break.</summary>
public sealed class StaffAvailability
{
    public Guid StaffId    { get; init; }
    /// <summary>
    /// Ties between otherwise equal candidates are broken by this value.
    /// </summary>
    public int SortOrder      { get; init; }
    /// <summary>
    /// The minutes are in tenant local time, while Absences and Busy are in UTC, so conversion
    /// through the tenant TimeZone is needed before comparing them.
    /// </summary>
    public IReadOnlyList<WorkBlock> Working  { get; init; } = Array.Empty<WorkBlock>();
    public IReadOnlyList<TimeRange> Absences { get; init; } = Array.Empty<TimeRange>();
    public IReadOnlyList<TimeRange> Busy     { get; init; } = Array.Empty<TimeRange>();
}

/// <summary>A bookable resource unit (e.g. one chair) and its bookings.</summary>
public sealed class ResourceAvailability
{
    public Guid ResourceId { get; init; }
    public Guid ResourceTypeId { get; init; }
    /// <summary>
    /// This is the tie-break between interchangeable units of the same resource type.
    /// </summary>
    public int SortOrder { get; init; }
    public IReadOnlyList<TimeRange> Busy { get; init; } = Array.Empty<TimeRange>();
}

/// <summary>One requested service. <paramref name="StaffId"/> is null for «any specialist».</summary>
public sealed record ServiceRequest(Guid ItemId, Guid? StaffId = null,
                                    IReadOnlyList<Guid>? OptionIds = null,
                                    IReadOnlyList<SegmentSpec>? AddOnSegments = null);

public sealed class AvailabilityInput
{
    /// <summary>Tenant timezone.</summary>
    public required TimeZoneInfo TimeZone { get; init; }
    public required ShopHours Hours { get; init; }

    /// <summary>The clock «now» is judged by (UTC). Injected — never DateTime.UtcNow in the engine.</summary>
    public DateTime NowUtc { get; init; }

    /// <summary>
    /// This is the slot grid spacing in minutes; the default is 15.
    /// </summary>
    public int StepMin { get; init; } = 15;
    /// <summary>
    /// This is the minimum number of minutes between NowUtc and a bookable start.
    /// </summary>
    public int LeadMin { get; init; }
    /// <summary>
    /// This is how many days ahead of now slots are searched.
    /// </summary>
    public int HorizonDays { get; init; } = 60;

    /// <summary>How to pick a concrete specialist for «any specialist»; "fewest" by default.</summary>
    public string AnyStaffStrategy { get; init; } = "fewest";

    public IReadOnlyList<StaffAvailability> Staff { get; init; } = Array.Empty<StaffAvailability>();
    public IReadOnlyList<ResourceAvailability> Resources { get; init; } = Array.Empty<ResourceAvailability>();
    public required IReadOnlyList<ServiceRequest> Services { get; init; }

    /// <summary>Plans one (item, staff) pair.</summary>
    public required Func<Guid /*itemId*/, Guid /*staffId*/, ServicePlan> PlanFor { get; init; }
}
