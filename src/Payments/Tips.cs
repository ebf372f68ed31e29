using System;
using System.Collections.Generic;
using System.Linq;

namespace Pos.Domain.Payments;

/// <summary>
/// Fordeler drikkepenge mellem de medarbejdere der har oprettet<br/>
/// ordrens linjer, efter hver enkelts andel af beløbet.<br/>
/// Linjer uden medarbejder tæller for ekspedienten.
/// </summary>
public static class TipSplit
{
    /// <summary>Hele øre til hver; resten fordeles én ad gangen, startende med den største andel.</summary>
    public static List<(string EmpId, long Ore)> ByLines(
        long tipOre, string? clerkEmpId, IEnumerable<(string? CreatedByEmpId, long BillOre)> lines)
    {
        // A zero tip gives no shares at all, not one zero share for the clerk.
        if (tipOre == 0) return [];

        // Lines without a positive amount are ignored. Lines with a blank creator count for the
        // clerk, and IDs are trimmed so the same employee with stray spaces is grouped once. The
        // order (largest share first, ties by ordinal ID) decides who gets the leftover øre.
        var weights = lines
            .Where(l => l.BillOre > 0)
            .GroupBy(l => string.IsNullOrWhiteSpace(l.CreatedByEmpId) ? clerkEmpId : l.CreatedByEmpId!.Trim())
            .Select(g => (EmpId: g.Key!, Ore: g.Sum(x => x.BillOre)))
            .OrderByDescending(x => x.Ore).ThenBy(x => x.EmpId, StringComparer.Ordinal)
            .ToList();
        var total = weights.Sum(w => w.Ore);
        // When no line has a positive amount, the whole tip goes to the clerk.
        if (total <= 0) return [(clerkEmpId!, tipOre)];

        // Floor is taken in decimal so the product does not overflow long. Example: a tip of 100
        // øre with shares A 200 and B 100 gives 66 and 33, leaving 1.
        var shares = weights.Select(w => (w.EmpId, Ore: (long)Math.Floor((decimal)tipOre * w.Ore / total))).ToList();
        var rest = tipOre - shares.Sum(s => s.Ore);
        var i = 0;
        // The leftover is handed out one øre at a time from the largest share, wrapping round. In
        // the example A ends with 67. A negative tip leaves a positive remainder here, and
        // Math.Sign covers both directions.
        while (rest != 0 && shares.Count > 0)
        {
            var step = Math.Sign(rest);
            shares[i] = (shares[i].EmpId, shares[i].Ore + step);
            rest -= step;
            i = (i + 1) % shares.Count;
        }
        // Employees whose share rounded to zero are left out.
        return shares.Where(s => s.Ore != 0).ToList();
    }

    public static List<(string EmpId, long Ore)> Equally(long tipOre, IReadOnlyList<string> empIds)
    {
        if (empIds.Count == 0 || tipOre == 0) return [];
        // Example: 10 øre among 3 gives 3 each with 1 over, so the first in the list gets 4; -10
        // øre gives -3 each and the first -4. The leftover follows list order.
        var each = tipOre / empIds.Count;
        var rest = tipOre - each * empIds.Count;
        return [.. empIds.Select((e, i) => (EmpId: e, Ore: each + (i < Math.Abs(rest) ? Math.Sign(rest) : 0))).Where(s => s.Ore != 0)];
    }

    /// <summary>Procent af salget, afrundet til hele kroner og mindst 1 kr.; 0 hvis salg eller procent ikke er positiv.</summary>
    public static long FromPercent(long saleOre, int percent) =>
        saleOre <= 0 || percent <= 0
            ? 0
            : Math.Max(100, (long)Math.Round(saleOre * (decimal)percent / 100m / 100m, MidpointRounding.AwayFromZero) * 100);
}

/// <summary>Afrunding af et beløb til nærmeste trin i øre.</summary>
public static class CashRounding
{
    /// <summary>
    /// A step of 0 means no rounding (see Round).
    /// </summary>
    public static readonly long[] StepsOre = [0, 50, 100];
    /// <summary>
    /// Halves round away from zero. Example: 1225 øre with step 50 is 24.5 steps, so it becomes 25
    /// steps, which is 1250.
    /// </summary>
    public static long Round(long ore, long stepOre) =>
        stepOre <= 0 ? ore : (long)Math.Round((decimal)ore / stepOre, MidpointRounding.AwayFromZero) * stepOre;
}
