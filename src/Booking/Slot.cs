/*
 * Immutable record pairing a UTC time window with its placed services and allocations.
 */
using System;
using System.Collections.Generic;

namespace Pos.Domain.Booking
{
    /// <summary>
    /// Record equality on the lists uses their own Equals, which for arrays and List&lt;T&gt;
    /// compares references.
    /// </summary>
    public sealed record Slot(
        DateTime StartUtc,
        DateTime EndUtc,
        IReadOnlyList<PlacedService> Services,
        IReadOnlyList<PlacedAllocation> Allocations);
}
