using Pos.Domain.Entities;

namespace Pos.Domain.Loyalty;

/// <summary>En belønnings rabatdele i kurven — eller varen, der skal lægges i kurven først,
/// eller et problem, når belønningen ikke kan gives.</summary>
public sealed record LoyaltyRewardPlan(
    IReadOnlyList<LoyaltyRewardPart> Parts,
    Guid? AddItemId,
    string? Problem)
{
    public long TotalOre => Parts.Sum(p => p.DiscountOre);
}

/// <summary>Ren point-og-loyalitetslogik — ingen database, ingen state. Balancen er summen af
/// medlemmets poster (<see cref="LoyaltyEntry"/>).</summary>
public static class LoyaltyEngine
{
    /// <summary>Manuelle justeringer pr. medlem pr. døgn — mod både fejlindtastning og svindel.</summary>
    public const int MaxAdjustmentsPerDay = 5;

    // --- Optjening -------------------------------------------------------

    /// <summary>Tæller varelinjen for dette program?</summary>
    public static bool Counts(LoyaltyProgram p, LoyaltyLine l)
    {
        if (l.IsReward || l.IsPrepaid || l.Qty <= 0 || l.NetOre <= 0) return false;
        if (l.GroupId is { } g && p.ExcludedGroupIds.Contains(g)) return false;
        // With no groups or items chosen, visit and amount programs count everything, but an items
        // program counts nothing.
        if (p.GroupIds.Count == 0 && p.ItemIds.Count == 0)
            return p.Counter != LoyaltyProgram.CountItems;   // besøg/beløb: alle varer tæller; "pr. vare" kræver et udtrykkeligt valg
        return (l.ItemId is { } i && p.ItemIds.Contains(i))
            || (l.GroupId is { } gr && p.GroupIds.Contains(gr));
    }

    /// <summary>Point for et netto-beløb i øre: 50 kr. × 10 = 500 point.
    /// Brøkdele ned: 50,79 kr. × 10 giver 507, ikke 508. Negativt beløb (refusion) giver aldrig point mindre
    /// end 0 — de trækkes tilbage ved <see cref="Reverse"/>.</summary>
    public static long PointsFor(LoyaltyProgram p, long basisOre)
        => basisOre > 0 ? (long)Math.Floor(basisOre / 100m * p.PointsPerKrone) : 0;

    /// <summary>Optjening af alle linjer på en registreret handel.</summary>
    public static LoyaltyUnits Earn(LoyaltyProgram p, IEnumerable<LoyaltyLine> lines)
    {
        var all = lines.ToList();
        var counts = all.Where(l => Counts(p, l)).ToList();
        if (counts.Count == 0) return new(0, 0);

        // Beløbet er de tællende linjers netto; negative forudbetalte linjer trækker fra.
        long basis = Math.Max(0, counts.Sum(l => l.NetOre) + all.Where(l => l.IsPrepaid).Sum(l => Math.Min(0, l.NetOre)));
        return p.Counter switch
        {
            LoyaltyProgram.CountItems => new(counts.Sum(l => l.Qty), basis),
            LoyaltyProgram.CountAmount => new(PointsFor(p, basis), basis),
            _ => p.MinSpendOre > 0 && basis < p.MinSpendOre ? new(0, basis) : new(1, basis),
        };
    }

    /// <summary>Det der trækkes igen, når en handel returneres eller et program annulleres.
    /// Strukturen passer med <see cref="Earn"/>: optjening og tilbagetrækning er én formel bagfra.</summary>
    public static LoyaltyUnits Reverse(LoyaltyProgram p,
        LoyaltyUnits earned, LoyaltyUnits reversedBefore, IEnumerable<LoyaltyLine> returnedLines)
    {
        // If this call has already taken back everything earned, it returns zero before any
        // returned line is looked at.
        long left = earned.Units - reversedBefore.Units;
        if (earned.Units <= 0 || left <= 0) return new(0, 0);
        var counts = returnedLines.Where(l => Counts(p, l)).ToList();
        long basis = counts.Sum(l => l.NetOre);
        if (counts.Count == 0) return new(0, 0);

        // Basis is cumulative across returns, so partial returns add up; an amount program derives
        // units from the remaining basis, e.g. earned 507 on 5079 øre at 10 per krone, returning
        // 2000 leaves floor(30.79×10)=307, giving 200.
        long basisAfter = reversedBefore.BasisOre + basis;
        long units = p.Counter switch
        {
            LoyaltyProgram.CountItems => counts.Sum(l => l.Qty),
            LoyaltyProgram.CountAmount => earned.Units - PointsFor(p, earned.BasisOre - basisAfter) - reversedBefore.Units,
            _ => basisAfter < earned.BasisOre ? 0 : left,   // hele handlen tilbage
        };
        // The clamp keeps total reversals from ever exceeding what was earned, and it absorbs a
        // negative amount-program delta.
        return new(Math.Clamp(units, 0, left), basis);
    }

    // --- Balance ----------------------------------------------------------

    public static long Balance(IEnumerable<LoyaltyEntry> entries)
        => entries.Sum(e => e.Units);

    /// <summary>Sidste kendte aktivitet — justeringer ændrer den ikke.</summary>
    public static DateTime? LastActivity(IEnumerable<LoyaltyEntry> entries)
        => entries.Where(e => LoyaltyEntryKinds.IsActivity(e.Kind)).Select(e => (DateTime?)e.At).Max();

    /// <summary>Point der er udløbet: efter N måneders inaktivitet bortfalder
    /// medlemmets positive balance. Kun når balancen er positiv.</summary>
    public static long ExpiredUnits(LoyaltyProgram p, IReadOnlyCollection<LoyaltyEntry> entries, DateTime nowUtc)
    {
        if (p.ExpiryMonths is not { } months) return 0;
        long balance = Balance(entries);
        // A zero or negative balance never expires, so Available is then equal to Balance.
        if (balance <= 0) return 0;
        var last = LastActivity(entries);
        // Only activity entries set the date, so a member with only adjustments has no last
        // activity and never expires. The comparison is inclusive: exactly N months later counts
        // as expired.
        return last is { } d && d.AddMonths(months) <= nowUtc ? balance : 0;
    }

    /// <summary>Det pointen kan løses ind til — balancen trukket de udløbne point fra.</summary>
    public static long Available(LoyaltyProgram p, IReadOnlyCollection<LoyaltyEntry> entries, DateTime nowUtc)
        => Balance(entries) - ExpiredUnits(p, entries, nowUtc);

    /// <summary>Hvor mange færdige belønninger balancen rækker til.</summary>
    public static long RewardsFor(LoyaltyProgram p, long balance)
        => p.Threshold > 0 && balance > 0 ? balance / p.Threshold : 0;

    // --- Belønning --------------------------------------------------------

    private static bool Discountable(LoyaltyLine l)
        => !l.IsReward && !l.IsPrepaid && l.DiscountOre == 0 && l.UnitPriceOre > 0 && l.Qty > 0;

    public static LoyaltyRewardPlan PlanReward(LoyaltyProgram p, IReadOnlyList<LoyaltyLine> lines)
    {
        switch (p.Reward)
        {
            case LoyaltyProgram.RewardFreeItem:
            {
                // Den billigste vare, der opfylder betingelserne, findes i kurven her og nu.
                var candidates = lines.Where(l => Discountable(l) && !l.IsOption && !l.HasOptions
                    && (p.RewardItemId is { } rewardItemId ? l.ItemId == rewardItemId : !l.NoDiscount && Counts(p, l))).ToList();
                // When a reward item is configured but not in the basket, the caller is told to
                // add it, not given a problem.
                if (candidates.Count == 0)
                    return p.RewardItemId is { } itemId
                        ? new LoyaltyRewardPlan([], itemId, null)
                        : new LoyaltyRewardPlan([], null, "Læg en vare, der giver stempler, i kurven først");
                // Ties on unit price keep the first line in basket order, because OrderBy is
                // stable.
                var pick = candidates.OrderBy(l => l.UnitPriceOre).First();
                return new LoyaltyRewardPlan(
                    [new LoyaltyRewardPart(pick.Key, pick.UnitPriceOre, SplitOne: pick.Qty > 1)], null, null);
            }
            case LoyaltyProgram.RewardAmountOff:
            case LoyaltyProgram.RewardPercentOff:
            {
                var targets = lines.Where(l => Discountable(l) && !l.NoDiscount
                    && !(l.GroupId is { } g && p.ExcludedGroupIds.Contains(g))).ToList();
                long total = targets.Sum(l => l.UnitPriceOre * l.Qty);
                if (total <= 0)
                    return new LoyaltyRewardPlan([], null, "Ingen linjer i kurven kan få rabatten");

                var parts = new List<LoyaltyRewardPart>();
                if (p.Reward == LoyaltyProgram.RewardPercentOff)
                {
                    decimal share = Math.Clamp(p.RewardPercent, 0, 100);
                    foreach (var l in targets)
                    {
                        // Each line is rounded on its own, so the sum of parts can differ from
                        // percent × total by a few øre.
                        long discount = (long)Math.Round(l.UnitPriceOre * l.Qty * share / 100,
                            MidpointRounding.AwayFromZero);
                        if (discount > 0) parts.Add(new LoyaltyRewardPart(l.Key, discount, false));
                    }
                }
                else
                {
                    // Beløbsrabatten fordeles på linjerne efter deres andel af summen —
                    // resten går til den sidste, så hele beløbet trækkes.
                    long left = Math.Min(p.RewardAmountOre, total);
                    long given = 0;
                    for (int i = 0; i < targets.Count; i++)
                    {
                        long value = targets[i].UnitPriceOre * targets[i].Qty;
                        // The last line gets the remainder, so the parts sum to exactly left. For
                        // example, 1000 off over 300 and 700 gives 300 and 700. The clamp to the
                        // line's value can still leave part of it ungiven, and the clamp to what is
                        // left keeps lines rounded up from giving more than the reward.
                        long discount = i == targets.Count - 1
                            ? left - given
                            : (long)Math.Round((decimal)left * value / total, MidpointRounding.AwayFromZero);
                        discount = Math.Clamp(discount, 0, Math.Min(value, left - given));
                        given += discount;
                        if (discount > 0) parts.Add(new LoyaltyRewardPart(targets[i].Key, discount, false));
                    }
                }
                // Parts can be empty even with a positive total, when a percentage of zero or
                // rounding gives every line 0.
                return parts.Count > 0 ? new LoyaltyRewardPlan(parts, null, null)
                    : new LoyaltyRewardPlan(parts, null, "Ingen linjer i kurven kan få rabatten");
            }
            default:
                return new LoyaltyRewardPlan([], null, "Ukendt belønning");
        }
    }

    // --- Manuelle justeringer ---------------------------------------------

    /// <summary>Fejlbesked for en indtastet justering, eller null når den kan bogføres.</summary>
    public static string? AdjustmentProblem(LoyaltyProgram p, long units, string? reason,
        long balance, int recentAdjustments)
    {
        if (units == 0)
            return "Skriv et antal forskelligt fra 0.";
        if (string.IsNullOrWhiteSpace(reason) || reason.Trim().Length < 3)
            return "Skriv en årsag til justeringen.";
        // The limit scales with the threshold: threshold 10 allows ±20, and threshold 3 still
        // allows ±10.
        long max = MaxAdjustment(p);
        if (Math.Abs(units) > max)
            return $"Højst {max} {p.UnitName(max)} pr. justering.";
        // Checking balance + units stops a negative adjustment from driving the saldo below zero,
        // while positive ones always pass this check.
        if (balance + units < 0)
            return $"Saldoen kan ikke blive negativ ved en justering (saldo {balance}).";
        // recentAdjustments is counted by the caller; the check rejects once the count already
        // equals the limit.
        if (recentAdjustments >= MaxAdjustmentsPerDay)
            return $"Højst {MaxAdjustmentsPerDay} justeringer pr. medlem pr. døgn.";
        return null;
    }

    /// <summary>Største justering: to belønninger, mindst 10.</summary>
    public static long MaxAdjustment(LoyaltyProgram p) => Math.Max(10, 2L * p.Threshold);
}
