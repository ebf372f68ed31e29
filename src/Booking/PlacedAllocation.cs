/*
 * Immutable positional record for one allocation, with optional staff and resource IDs.
 */
using System;

namespace Pos.Domain.Booking
{
    public sealed record PlacedAllocation(int ServiceIndex, Guid? StaffId, Guid? ResourceId, DateTime Start, DateTime End, string Kind);
}
