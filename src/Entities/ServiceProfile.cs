namespace Pos.Domain.Entities;

/// <summary>The scheduling extension of a catalog item (service) — never on Item itself.</summary>
public class ServiceProfile : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ItemId { get; set; }
    /// <summary>Only PaymentMode.Prepaid is bookable online.</summary>
    public bool BookableOnline { get; set; }
    public string? OnlineName { get; set; }
    public string? OnlineDescription { get; set; }
    /// <summary>Minutes the day must leave empty before a booking — cleaning etc.</summary>
    public int BufferBeforeMin { get; set; }
    public int BufferAfterMin { get; set; }
    /// <summary>Overbooking guard for 'where there are no hours' categories.</summary>
    public int? MaxPerDay { get; set; }
    public bool IsActive { get; set; } = true;
    public int SortOrder { get; set; }
    /// <summary>Free text shown above the service on the public page; null parks it with the rest.</summary>
    public string? CategoryLabel { get; set; }
    /// <summary>User-built cancellation rules; null = same foot as a prepaid one.</summary>
    public Guid? PaymentPolicyId { get; set; }
    /// <summary>A chemical-treatment service gated by a patch test.</summary>
    public bool RequiresPatchTest { get; set; }
    /// <summary>
    /// Only meaningful when RequiresPatchTest is set.
    /// </summary>
    public int? PatchTestValidDays { get; set; }
    public int? PatchTestMinHours { get; set; }
    /// <summary>"Wait a while and come back" — standing on the service's own maintenance
    /// interval: the number of weeks the appointment offers ahead, and what
    /// the public page's list shows. Null = no recommendation.</summary>
    public int? RecommendedIntervalWeeks { get; set; }
    /// <summary>
    /// Segments are owned by the profile; changing one must bump the profile's changeSeq, since
    /// segments have none of their own.
    /// </summary>
    public List<ServiceSegment> Segments { get; set; } = new();
}

/// <summary>A slice of a service's busy window, much the same as Work or Time. Auxiliary rows; the parent's changeSeq ratchets on their behalf.</summary>
public class ServiceSegment
{
    public Guid Id { get; set; }
    public Guid ServiceProfileId { get; set; }
    /// <summary>
    /// Seq orders the segments in time; the service's duration is the sum of DurationMin in that
    /// order.
    /// </summary>
    public int Seq { get; set; }
    public SegmentKind Kind { get; set; }
    public int DurationMin { get; set; }
    public Guid? ResourceTypeId { get; set; }
}
