using System;
using System.Collections.Generic;
using System.Linq;
using Pos.Domain.Entities;

namespace Pos.Domain.Booking;

public sealed record PlannedSegment(int OffsetMin, int DurationMin, string Kind, bool NeedsStaff, Guid? ResourceTypeId)
{
    public int EndMin => OffsetMin + DurationMin;
}

public sealed record ServicePlan(Guid ItemId, IReadOnlyList<PlannedSegment> Segments, int ClientDurationMin,
    int BufferBeforeMin, int BufferAfterMin);

/// <summary>
/// Plans a service booking as a WALL-CLOCK SEGMENT LIST. Segments run back to back from
/// offset 0; processing time keeps its own duration while staffed segments are scaled by
/// the duration percentage. Buffers sit before offset 0 and after the last segment.
/// Pure & testable: no DB, no time zone knowledge.
/// </summary>
public static class SegmentPlanner
{
    /// <summary>
    /// Builds one plan with staffed segments scaled by durationPct and processing segments at their
    /// own length. ClientDurationMin excludes both buffers.
    /// </summary>
    public static ServicePlan Plan(ServiceSpec spec, int durationPct = 100)
    {
        // An empty list has no first or last resource type to give the buffers, so it is rejected
        // before indexing.
        if (spec.Segments.Count == 0)
            throw new ArgumentException("En behandling skal have mindst ét forløb.");
        var list = new List<PlannedSegment>();
        var firstRt = spec.Segments[0].ResourceTypeId;
        var lastRt = spec.Segments[^1].ResourceTypeId;
        if (spec.BufferBeforeMin > 0)
            list.Add(new PlannedSegment(-spec.BufferBeforeMin, spec.BufferBeforeMin, AllocationKinds.Buffer, true, firstRt));
        var offset = 0;
        foreach (var seg in spec.Segments)
        {
            // A processing time of 0 or less still takes 1 minute, so offsets always advance.
            var duration = seg.Kind == SegmentKind.Processing
                ? Math.Max(1, seg.DurationMin)               // virketiden er konstant
                : Scale(seg.DurationMin, durationPct);
            list.Add(new PlannedSegment(offset, duration, AllocationKinds.Of(seg.Kind),
                seg.Kind != SegmentKind.Processing, seg.ResourceTypeId));
            offset += duration;
        }
        if (spec.BufferAfterMin > 0)
            list.Add(new PlannedSegment(offset, spec.BufferAfterMin, AllocationKinds.Buffer, true, lastRt));
        // Negative buffers add no segment and are reported as 0.
        return new ServicePlan(spec.ItemId, list, offset,
            Math.Max(0, spec.BufferBeforeMin), Math.Max(0, spec.BufferAfterMin));
    }

    /// <summary>
    /// Forlænger en LØBENDE behandling: add-on-segmenterne tilføjes efter sidste forløb, og
    /// bufferen efter flyttes til det nye slut. Eksisterende segmenters tider bevares — et
    /// allerede dækket forløb bevæger sig ikke.
    /// </summary>
    public static ServicePlan Extend(ServicePlan plan, IReadOnlyList<SegmentSpec> addOns)
    {
        if (addOns is null || addOns.Count == 0) return plan;
        // Only the buffer after has a non-negative offset, since the buffer before always starts
        // below 0.
        var bufferAfter = plan.Segments.FirstOrDefault(s => s.Kind == AllocationKinds.Buffer && s.OffsetMin >= 0);
        // Reference equality removes just that one buffer instance; the buffer before stays in
        // place.
        var work = plan.Segments.Where(s => !ReferenceEquals(s, bufferAfter)).ToList();
        // Add-ons without their own resource type inherit the last non-buffer segment's type.
        var lastRt = work.LastOrDefault(s => s.Kind != AllocationKinds.Buffer)?.ResourceTypeId;
        var offset = plan.ClientDurationMin;
        foreach (var add in addOns)
        {
            // Add-on durations are not scaled by durationPct; anything below 1 becomes 1 minute.
            var dur = Math.Max(1, add.DurationMin);
            work.Add(new PlannedSegment(offset, dur, AllocationKinds.Of(add.Kind),
                add.Kind != SegmentKind.Processing, add.ResourceTypeId ?? lastRt));
            offset += dur;
        }
        if (bufferAfter is not null)
            work.Add(bufferAfter with { OffsetMin = offset });
        return plan with { Segments = work, ClientDurationMin = offset };
    }

    /// <summary>
    /// The percentage is clamped to 10–400 and the result is never below 1, e.g. 45 minutes at 85%
    /// is 38.25, which rounds to 38.
    /// </summary>
    public static int Scale(int minutes, int pct) =>
        Math.Max(1, (int)Math.Round(minutes * Math.Clamp(pct, 10, 400) / 100.0, MidpointRounding.AwayFromZero));

    /// <summary>Medarbejder bestemmer → niveau (forløbsmultipler) → vare (ens multiplikator).</summary>
    public static int DurationPct(int? skillPct, int? levelPct) => skillPct ?? levelPct ?? 100;

    /// <summary>Medarbejder bestemmer → niveauets pris → vare­pris.</summary>
    public static long Price(long itemPriceOre, long? levelPriceOre, long? skillOverrideOre) =>
        skillOverrideOre ?? levelPriceOre ?? itemPriceOre;

    public static List<string> Validate(IReadOnlyList<SegmentSpec> segments, int bufferBefore, int bufferAfter)
    {
        var problems = new List<string>();
        if (segments.Count == 0) problems.Add("Tilføj mindst ét forløb.");
        if (segments.Count > 12) problems.Add("Højst 12 forløb pr. behandling.");
        // Validation rejects 0 minutes, which Plan would otherwise silently raise to 1.
        if (segments.Any(s => s.DurationMin is < 1 or > 600)) problems.Add("Hvert forløb skal vare 1–600 minutter.");
        if (segments.Count > 0 && segments[0].Kind == SegmentKind.Processing)
            problems.Add("En behandling kan ikke starte med virketid.");
        // The 12-hour limit covers the unscaled segment minutes and leaves out buffers.
        if (segments.Sum(s => s.DurationMin) > 720) problems.Add("En behandling må højst vare 12 timer.");
        if (bufferBefore is < 0 or > 120 || bufferAfter is < 0 or > 120) problems.Add("Buffer før og efter skal være 0–120 minutter.");
        return problems;
    }
}
