/*
 * Allocates campaign discounts one sale unit at a time. Each line is split into one Unit per
 * quantity, and campaigns run in priority order, each claiming only units that earlier campaigns
 * left unclaimed. Bundle campaigns build component sets greedily, while the other kinds cut
 * matching units into chunks of BuyQty. Spread shares a set's discount across its units in
 * proportion to price, and the claimed units are then summed into one result per line key and
 * campaign.
 */
namespace Pos.Domain.Catalog;

public sealed record CampaignLine(string Key, Guid? ItemId, Guid? GroupId, long UnitPriceOre, int Qty, bool NoDiscount = false, bool Excluded = false);
public sealed record CampaignLineResult(string Key, long DiscountOre, Guid CampaignId, string Label, string Category, bool Combinable);

public static class CampaignEngine
{
    /// <summary>
    /// Mutable per-unit state shared across all campaigns: a non-null UsedBy means the unit is
    /// claimed, and Discount is its share of the discount.
    /// </summary>
    private sealed class Unit
    {
        public required CampaignLine Line { get; init; }
        public long Price => Line.UnitPriceOre;
        public Campaign? UsedBy;
        public long Discount;
    }

    public static List<CampaignLineResult> Apply(
        IReadOnlyList<CampaignLine> lines,
        IEnumerable<Campaign> campaigns,
        DateTime localNow,
        Guid? shopId)
    {
        // Flagged, free or empty lines never enter the pool; a line with Qty 3 becomes three units
        // that can end up in different sets or campaigns.
        var units = lines
            .Where(l => l.Qty > 0 && l.UnitPriceOre > 0 && !l.NoDiscount && !l.Excluded)
            .SelectMany(l => Enumerable.Range(0, l.Qty).Select(_ => new Unit { Line = l }))
            .ToList();

        // Ordinal name order breaks priority ties, so the evaluation order is deterministic.
        var ordered = campaigns
            .Where(c => c.IsValidAt(localNow, shopId))
            .OrderByDescending(c => c.Priority)
            .ThenBy(c => c.Name, StringComparer.Ordinal);

        foreach (var c in ordered)
        {
            // Rebuilt for each campaign so it holds only unclaimed units, most expensive first,
            // with the line key breaking ties.
            var pool = units.Where(u => u.UsedBy == null).OrderByDescending(u => u.Price).ThenBy(u => u.Line.Key, StringComparer.Ordinal).ToList();
            int applications = 0;

            if (c.Kind == Campaign.KindBundle)
            {
                while (c.MaxApplications == null || applications < c.MaxApplications)
                {
                    // Greedy per component: highest-priced items that match
                    var set = new List<Unit>();
                    foreach (var comp in c.Components)
                    {
                        // Skipping units already picked for an earlier component of this set keeps
                        // one unit from filling two components.
                        var match = pool.Where(u => !set.Contains(u) && Matches(u.Line, comp.ItemIds, comp.GroupIds))
                            .Take(comp.Qty).ToList();
                        // A short component empties the set, which ends this campaign's bundle
                        // loop.
                        if (match.Count < comp.Qty) { set.Clear(); break; }
                        set.AddRange(match);
                    }
                    if (set.Count == 0) break;
                    long bundlePrice = Money.FromDecimal(c.Amount);
                    // If the regular prices cost no more than the bundle price, there is no
                    // discount and no further application.
                    if (set.Sum(u => u.Price) <= bundlePrice) break;
                    Spread(set, set.Sum(u => u.Price) - bundlePrice, c);
                    pool.RemoveAll(set.Contains); // units can only be used in one set
                    applications++;
                }
                continue;
            }

            var eligible = pool.Where(u => Matches(u.Line, c.ItemIds, c.GroupIds)).ToList();
            // Chunks are consecutive BuyQty units in price-descending order; a leftover tail
            // shorter than BuyQty stays unclaimed.
            for (int i = 0; i + c.BuyQty <= eligible.Count; i += c.BuyQty)
            {
                if (c.MaxApplications != null && applications >= c.MaxApplications) break;
                var set = eligible.GetRange(i, c.BuyQty);
                switch (c.Kind)
                {
                    // The units after the first PayQty are the chunk's cheapest. With BuyQty 3,
                    // PayQty 2 and prices 300, 200, 100, the 100 unit is free.
                    case Campaign.KindBuyXPayY when c.CheapestFree:
                        foreach (var extra in set.Skip(c.PayQty)) { extra.Discount = extra.Price; extra.UsedBy = c; }
                        foreach (var paid in set.Take(c.PayQty)) paid.UsedBy = c;
                        break;
                    case Campaign.KindBuyXPayY:
                        // The customer pays PayQty/BuyQty of the chunk total: prices 300, 200, 100
                        // at 3-for-2 give a discount of 600*1/3 = 200.
                        Spread(set, set.Sum(u => u.Price) * (c.BuyQty - c.PayQty) / c.BuyQty, c);
                        break;
                    case Campaign.KindXForAmount:
                        long bundlePrice = Money.FromDecimal(c.Amount);
                        long sum = set.Sum(u => u.Price);
                        // The continue skips applications++, so a chunk that gains nothing does
                        // not count toward MaxApplications and its units stay unclaimed.
                        if (sum <= bundlePrice) continue;
                        Spread(set, sum - bundlePrice, c);
                        break;
                    case Campaign.KindPercentOnNth:
                        // The last unit is the chunk's cheapest; every chunk unit is claimed, but
                        // only this one is discounted.
                        var nth = set[^1];
                        nth.Discount = (long)Math.Round(nth.Price * c.Percent / 100m, 0, MidpointRounding.AwayFromZero);
                        foreach (var u in set) u.UsedBy = c;
                        break;
                }
                applications++;
            }
        }

        // Claimed units with no discount, such as paid units, still produce a result with
        // DiscountOre 0.
        return units.Where(u => u.UsedBy != null)
            .GroupBy(u => (u.Line.Key, Campaign: u.UsedBy!))
            .Select(g => new CampaignLineResult(g.Key.Key, g.Sum(u => u.Discount),
                g.Key.Campaign.Id, g.Key.Campaign.Name, g.Key.Campaign.Category, g.Key.Campaign.Combinable))
            .ToList();
    }

    private static bool Matches(CampaignLine l, List<Guid> itemIds, List<Guid> groupIds)
        => (l.ItemId.HasValue && itemIds.Contains(l.ItemId.Value))
        || (l.GroupId.HasValue && groupIds.Contains(l.GroupId.Value));

    private static void Spread(List<Unit> set, long discount, Campaign c)
    {
        long total = set.Sum(u => u.Price);
        long assigned = 0;
        foreach (var u in set)
        {
            // The floor-divided proportional shares sum to at most the discount and fall short of
            // it by less than the set size.
            u.Discount = total == 0 ? 0 : discount * u.Price / total;
            assigned += u.Discount;
            u.UsedBy = c;
        }
        int i = 0;
        // The remainder is handed out one unit at a time from the most expensive unit: 200 over
        // 300, 200, 100 floors to 100, 66, 33, then the missing 1 goes to the first unit.
        while (assigned < discount) { set[i % set.Count].Discount++; assigned++; i++; }
    }
}
