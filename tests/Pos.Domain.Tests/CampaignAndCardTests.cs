/*
 * Drives the campaign engine, the campaign settings and the clip-card arithmetic with small fixed
 * baskets and whole integer amounts. L and C build lines and campaigns over the three shared item
 * ids. Apply runs the campaigns at one fixed time in one shop and reduces each result to its key
 * and discount. The static ids are read-only, so no test depends on another.
 */
using Pos.Domain.Catalog;
using Pos.Domain.ClipCards;
using Pos.Domain.Entities;
using Pos.Domain.GiftCards;

namespace Pos.Domain.Tests;

/// <summary>Campaigns, clip cards and gift cards.</summary>
public class CampaignAndCardTests
{
    static readonly Guid X = Guid.NewGuid(), Y = Guid.NewGuid(), Z = Guid.NewGuid(), Shop = Guid.NewGuid();
    static readonly DateTime Monday = new(2026, 1, 5, 12, 0, 0);

    /// <summary>
    /// L leaves the fourth line argument null and defaults to one unit. C sets each rule field from
    /// its parameters and always covers X, Y and Z.
    /// </summary>
    static CampaignLine L(string key, Guid item, long price, int qty = 1) => new(key, item, null, price, qty);
    static Campaign C(string kind, int buy = 3, int pay = 2, bool cheapestFree = true, decimal amount = 0, decimal percent = 0, int priority = 0, string name = "K") =>
        new() { Id = Guid.NewGuid(), Name = name, Kind = kind, BuyQty = buy, PayQty = pay, CheapestFree = cheapestFree, Amount = amount, Percent = percent, Priority = priority, ItemIds = [X, Y, Z] };
    static List<(string, long)> Apply(IReadOnlyList<CampaignLine> lines, params Campaign[] campaigns) =>
        CampaignEngine.Apply(lines, campaigns, Monday, Shop).Select(r => (r.Key, r.DiscountOre)).ToList();

    [Fact]
    public void CampaignKindsPriceTheirSets()
    {
        var basket = new List<CampaignLine> { L("x", X, 1000, 2), L("y", Y, 600), L("z", Z, 500) };
        // Units are taken most expensive first, so the three-unit set is x, x, y, and its cheapest
        // unit, y at 600, is free. z is left over and gets no row, while x gets a zero row as part
        // of the set.
        Assert.Equal([("x", 0L), ("y", 600L)], Apply(basket, C(Campaign.KindBuyXPayY)));
        List<CampaignLine> three = [L("x", X, 1000), L("y", Y, 600), L("z", Z, 500)];
        // Without cheapest-free, the rows sum to 700, a third of 2100, shared by price. The shares
        // 333.3, 200 and 166.7 match flooring each one and giving the leftover 1 to x.
        Assert.Equal([("x", 334L), ("y", 200L), ("z", 166L)], Apply(three, C(Campaign.KindBuyXPayY, cheapestFree: false)));
        // The rows sum to 100, so 15m prices the x and y pair at 1500 against its 1600. The 100 is
        // split 1000:600 into 62.5 and 37.5, shown as 63 and 37.
        Assert.Equal([("x", 63L), ("y", 37L)], Apply(three, C(Campaign.KindXForAmount, buy: 2, amount: 15m)));
        Assert.Equal([("x", 0L), ("y", 300L)], Apply(three, C(Campaign.KindPercentOnNth, buy: 2, percent: 50)));
        // 16m equals the 1600 the pair already costs, so there is no discount and no rows.
        Assert.Empty(Apply(three, C(Campaign.KindXForAmount, buy: 2, amount: 16m)));
        var result = CampaignEngine.Apply(three, [C(Campaign.KindPercentOnNth, buy: 2, percent: 50)], Monday, Shop)[1];
        Assert.Equal(("K", "rabat", false), (result.Label, result.Category, result.Combinable));
    }

    [Fact]
    public void BundleTakesOneOfEachComponent()
    {
        var bundle = new Campaign { Id = Guid.NewGuid(), Name = "Sæt", Kind = Campaign.KindBundle, Amount = 12m,
            Components = [new() { ItemIds = [X] }, new() { ItemIds = [Y] }] };
        List<CampaignLine> basket = [L("x", X, 1000, 2), L("y", Y, 600)];
        // One x and one y cost 1600 against a bundle price of 1200, so 400 is shared as 250 and
        // 150. The second x is not used.
        Assert.Equal([("x", 250L), ("y", 150L)], Apply(basket, bundle));
        bundle.Amount = 16m;
        Assert.Empty(Apply(basket, bundle));
    }

    [Fact]
    public void PriorityWindowsAndMaxApplications()
    {
        List<CampaignLine> basket = [L("x", X, 1000, 4), L("y", Y, 600, 2)];
        var low = C(Campaign.KindPercentOnNth, buy: 2, percent: 10, name: "Lav");
        var high = C(Campaign.KindBuyXPayY, priority: 5, name: "Høj");
        high.MaxApplications = 1;
        // Without MaxApplications 1, the remaining x, y and y could form a second buy-3 set for
        // the higher-priority campaign.
        var results = CampaignEngine.Apply(basket, [low, high], Monday, Shop);
        // The higher priority takes three x units once; the lower one pairs the last x with a y.
        Assert.Equal([("x", "Høj", 1000L), ("x", "Lav", 0L), ("y", "Lav", 60L)], results.Select(r => (r.Key, r.Label, r.DiscountOre)));

        var windowed = C(Campaign.KindBuyXPayY);
        windowed.Weekdays = [6, 7];
        Assert.Empty(Apply(basket, windowed));
        // Day 1 matches, the dot in 12.00 is accepted, and a window starting exactly at noon
        // includes the test time.
        windowed.Weekdays = [1]; windowed.TimeFrom = "12.00"; windowed.TimeTo = "13:00";
        Assert.NotEmpty(Apply(basket, windowed));
        // Starting one second after noon excludes the test time, so seconds count in the window.
        windowed.TimeFrom = "12:00:01";
        Assert.Empty(Apply(basket, windowed));
        var elsewhere = C(Campaign.KindBuyXPayY);
        elsewhere.ShopIds = [Guid.NewGuid()];
        Assert.Empty(Apply(basket, elsewhere));
        // Once a shop list is set, a null shop is not valid.
        Assert.False(elsewhere.IsValidAt(Monday, null));
        var dated = C(Campaign.KindBuyXPayY);
        dated.ValidFrom = Monday; dated.ValidTo = Monday.AddDays(1);
        Assert.True(dated.IsValidAt(Monday, Shop));
        // ValidTo is exclusive: the campaign is valid at ValidFrom but not at ValidFrom plus one
        // day.
        Assert.False(dated.IsValidAt(Monday.AddDays(1), Shop));
        Assert.False(new Campaign { Active = false }.IsValidAt(Monday, Shop));
        // ParseClock trims, accepts a dot and a one-digit hour, and returns null for hour 25.
        Assert.Equal(new TimeOnly(7, 5), Campaign.ParseClock(" 7.05 "));
        Assert.Null(Campaign.ParseClock("25:00"));
        // Three units of X would otherwise fill a buy-3 set, so NoDiscount lines are left out.
        Assert.Empty(Apply([new("n", X, null, 1000, 3, NoDiscount: true)], C(Campaign.KindBuyXPayY)));
    }

    [Fact]
    public void CampaignSettingsReadAndValidate()
    {
        // Property names match in any case, a null itemIds reads as an empty list, and a blank
        // category becomes rabat. The group id alone is enough to pass validation.
        var list = Campaigns.FromJsonOrEmpty($"{{\"campaigns\":[{{\"id\":\"{X}\",\"Name\":\"Tre for to\",\"itemIds\":null,\"groupIds\":[\"{Y}\"],\"category\":\" \"}},null]}}");
        Assert.Equal(("Tre for to", "rabat", 0), (list[0].Name, list[0].Category, list[0].ItemIds.Count));
        Assert.Empty(Campaigns.Validate(list));
        Assert.Equal(X, Campaigns.FromJsonOrEmpty(Campaigns.ToJson(list))[0].Id);
        // Malformed JSON yields an empty list, not an exception.
        Assert.Empty(Campaigns.FromJsonOrEmpty("[oops"));

        // The first campaign breaks nine rules at once and gets one message per rule, in a fixed
        // order. Unnamed campaigns are labelled by position and named ones by name. Equal start
        // and end dates are rejected. The unknown kind gets only the type message, even though it
        // has no items.
        var bad = new List<Campaign>
        {
            new() { Name = " ", BuyQty = 2, PayQty = 2, Amount = 1.005m, Category = "x", ValidFrom = Monday, ValidTo = Monday, MaxApplications = 0, Weekdays = [8], TimeTo = "x" },
            new() { Name = "Sæt", Kind = Campaign.KindBundle, Components = [new() { ItemIds = [X] }] },
            new() { Name = "Mærkelig", Kind = "free" },
            new() { Name = "Procent", Kind = Campaign.KindPercentOnNth, BuyQty = 2, Percent = 101, ItemIds = [X] },
        };
        Assert.Equal(
        [
            "Kampagne 1: navn mangler.", "Kampagne 1: ukendt kategori.", "Kampagne 1: \"køb X betal for Y\" kræver X ≥ 2 og 1 ≤ Y < X.", "Kampagne 1: vælg varer eller grupper.",
            "Kampagne 1: beløbet må højst have 2 decimaler.", "Kampagne 1: slutdatoen skal være efter startdatoen.", "Kampagne 1: maks. antal pr. salg skal være mindst 1 (tom = ingen grænse).",
            "Kampagne 1: ugedage skal være 1–7.", "Kampagne 1: klokkeslæt skal skrives TT:MM.",
            "Sæt: et sæt skal have mindst 2 dele med varer eller grupper og en pris over 0.", "Mærkelig: ukendt type.", "Procent: \"% på X. stk\" kræver X ≥ 2 og 0 < procent ≤ 100.",
        ], Campaigns.Validate(bad));
    }

    static ClipCard Card(long price = 1000, int uses = 3) => new() { PriceOre = price, Uses = uses };

    [Fact]
    public void ClipCardValues()
    {
        // The value per use is rounded down: 1000/3 gives 333, 5/4 gives 1, 9/6 gives 1, and a
        // zero price gives 0.
        Assert.Equal((333L, 125L, 1L, 1L, 0L), (ClipCardEngine.ValuePerUseOre(1000, 3), ClipCardEngine.ValuePerUseOre(1000, 8), ClipCardEngine.ValuePerUseOre(5, 4), ClipCardEngine.ValuePerUseOre(9, 6), ClipCardEngine.ValuePerUseOre(0, 3)));
        // The last use takes the remainder: with one left it is 1000 − 2 × 333 = 334, and for 9
        // over 6 uses it is 9 − 5 × 1 = 4.
        Assert.Equal((334L, 333L), (ClipCardEngine.KlipValueOre(Card(), 1), ClipCardEngine.KlipValueOre(Card(), 2)));
        Assert.Equal(4, ClipCardEngine.KlipValueOre(9, 6, 1));
        // The outstanding value is the price minus what earlier uses took: with 2 left, 1000 − 333
        // = 667, and with 1 left, 1000 − 666 = 334.
        Assert.Equal((1000L, 667L, 334L, 0L), (ClipCardEngine.OutstandingOre(Card(), 3), ClipCardEngine.OutstandingOre(Card(), 2), ClipCardEngine.OutstandingOre(Card(), 1), ClipCardEngine.OutstandingOre(Card(), 0)));
        Assert.Equal(new KlipSplit(4000, 0, 4500), ClipCardEngine.Split(5000, 4000, 4500));
        // With a null second argument, 333 is the first part and the rest of 5000, 4667, is the
        // second. Negative inputs give all zeros.
        Assert.Equal(new KlipSplit(333, 4667, 333), ClipCardEngine.Split(5000, null, 333));
        Assert.Equal(new KlipSplit(0, 0, 0), ClipCardEngine.Split(-10, null, -5));
        Assert.Equal((4000L, 0L), (ClipCardEngine.CoveredValueOre(5000, 4000), ClipCardEngine.CoveredValueOre(-1, null)));
        // Breakage is prepaid minus value, 4500 − 4000 = 500, negated for unredeem. It is 0 when
        // the value exceeds the prepaid amount or the prepaid amount is unset.
        Assert.Equal(500, ClipCardEngine.BreakageOre(new ClipCardUse { Kind = "redeem", PrepaidOre = 4500, ValueOre = 4000 }));
        Assert.Equal(-500, ClipCardEngine.BreakageOre(new ClipCardUse { Kind = "unredeem", PrepaidOre = 4500, ValueOre = 4000 }));
        Assert.Equal(0, ClipCardEngine.BreakageOre(new ClipCardUse { Kind = "redeem", PrepaidOre = 300, ValueOre = 400 }));
        Assert.Equal(0, ClipCardEngine.BreakageOre(new ClipCardUse { Kind = "redeem", ValueOre = 400 }));
    }

    [Fact]
    public void ClipCardState()
    {
        var now = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc);
        Assert.Equal(7, ClipCardEngine.UsesLeft([new ClipCardUse { Uses = 10 }, new ClipCardUse { Uses = -3 }]));
        var card = Card();
        Assert.Null(ClipCardEngine.RedeemProblem(card, 2, now, pending: 1));
        // Raising pending from 1 to 2 with the same count turns null into the used-up message, so
        // pending reservations count against what is left.
        Assert.Equal("Klippekortet er brugt op", ClipCardEngine.RedeemProblem(card, 2, now, pending: 2));
        card.ExpiresAt = now;
        Assert.True(ClipCardEngine.IsExpired(card, now));
        Assert.Equal("Klippekortet er udløbet", ClipCardEngine.RedeemProblem(card, 0, now));
        card.CancelledAt = now;
        // A card that is both expired and cancelled reports cancelled, so cancellation is checked
        // first.
        Assert.Equal("Klippekortet er annulleret", ClipCardEngine.RedeemProblem(card, 0, now));
        Assert.Equal("Klippekortet findes ikke", ClipCardEngine.RedeemProblem(null, 5, now));
        Assert.Equal(new DateTime(2026, 9, 1), ClipCardEngine.ExpiresAt(new ClipCardType { ExpiryMonths = 6 }, now));
        Assert.Null(ClipCardEngine.ExpiresAt(new ClipCardType(), now));
        Assert.Equal(("2 tilbage", "brugt op"), (ClipCardEngine.LeftText(2), ClipCardEngine.LeftText(0)));
        var id = Guid.NewGuid();
        Assert.NotEqual(id, ClipCardEngine.IssueUseId(id));
        Assert.Equal(id, ClipCardEngine.IssueUseId(ClipCardEngine.IssueUseId(id)));
    }

    [Fact]
    public void ClipCardNumbersTypesAndKinds()
    {
        Assert.Equal("K0000000001K", ClipCardNumbers.Normalize(" k-000 000 000I k "));
        Assert.Null(ClipCardNumbers.Normalize("K0000000001M"));
        Assert.Null(ClipCardNumbers.Normalize("K0000000U01K"));
        Assert.Null(ClipCardNumbers.Normalize("G0000000001K"));
        var generated = ClipCardNumbers.Generate();
        Assert.True(ClipCardNumbers.IsCardNumber(generated.ToLowerInvariant()));
        Assert.Equal("K000 0000 001K", ClipCardNumbers.Display("K0000000001K"));

        var types = ClipCardTypes.FromJsonOrEmpty($"[{{\"id\":\"{X}\",\"name\":\"Klip\",\"price\":999.995,\"maxValue\":100,\"groupIds\":null,\"itemIds\":[\"{Y}\"]}},{{\"name\":\"uden id\"}},null]");
        var type = Assert.Single(types);
        // 999.995 rounds to 100000 and 100 becomes 10000. The entry without an id and the null
        // entry are dropped, which leaves one type.
        Assert.Equal((100000L, (long?)10000), (type.PriceOre, type.MaxValueOre));
        Assert.True(type.Covers(Y, null));
        Assert.False(type.Covers(X, X));
        Assert.Empty(ClipCardTypes.Validate(types));
        Assert.False(ClipCardTypes.IsValidJson("{"));
        // Messages come per type, in list order. The unnamed type gets a separate missing-name
        // message and is then labelled (uden navn). The name clash, found after trimming and
        // ignoring case, is reported last under the first spelling.
        Assert.Equal(
            ["Klip: prisen skal være over 0 kr.", "En klippekort-type mangler et navn.", "(uden navn): prisen skal være over 0 kr.", "(uden navn): antal klip skal være mellem 1 og 100.",
             "(uden navn): vælg de grupper eller varer, kortet gælder til.", "(uden navn): højeste værdi pr. klip skal være over 0 kr (eller tom).",
             "(uden navn): udløb skal være mellem 1 og 120 måneder (eller tomt = udløber ikke).", "(uden navn): momssatsen skal være 25 % eller 0 %.", "Navnet Klip bruges af flere klippekort-typer."],
            ClipCardTypes.Validate([new() { Name = "Klip", ItemIds = [X] }, new() { Name = " klip ", Price = 1, ItemIds = [X] }, new() { Uses = 0, MaxValue = 0, ExpiryMonths = 0, VatRate = 12 }]));
        Assert.True(ClipCardLineKinds.IsSale("clipCardSale"));
        // The PascalCase spelling is not accepted as a redeemed kind.
        Assert.False(ClipCardLineKinds.IsRedeemed("ClipCardRedeemed"));
    }
}
