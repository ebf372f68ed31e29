/*
 * Immutable positional record for one placed service, with required item and staff IDs.
 */
using System;

namespace Pos.Domain.Booking
{
    public sealed record PlacedService(int Index, Guid ItemId, Guid StaffId, DateTime Start, DateTime End);
}
