using Pos.Domain.Entities;

namespace Pos.Domain.Booking;

/// <summary>The plan of one service: which resource each of its steps needs, for how long,
/// and the buffers before and after them.</summary>
public sealed record SegmentSpec(SegmentKind Kind, int DurationMin, Guid? ResourceTypeId = null);

/// <summary>
/// Buffers are given in minutes and default to none; segments are listed in order.
/// </summary>
public sealed record ServiceSpec(
    Guid ItemId,
    IReadOnlyList<SegmentSpec> Segments,
    int BufferBeforeMin = 0,
    int BufferAfterMin = 0);

/// <summary>What an allocation of a given step is called.</summary>
public static class AllocationKinds
{
    /// <summary>
    /// These strings are the stored kind names, so renaming them changes what existing allocations
    /// are matched against.
    /// </summary>
    public const string Active = "Active", Processing = "Processing", Blocked = "Blocked", Buffer = "Buffer";
    /// <summary>
    /// Any kind without its own mapping is treated as Active.
    /// </summary>
    public static string Of(SegmentKind k) => k switch
    {
        SegmentKind.Processing => Processing,
        SegmentKind.Blocked => Blocked,
        _ => Active,
    };
}
