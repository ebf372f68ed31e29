namespace Pos.Domain.Entities;

/// <summary>What a segment of a service needs.</summary>
public enum SegmentKind
{
    Active,
    Processing,
    Blocked,
}
