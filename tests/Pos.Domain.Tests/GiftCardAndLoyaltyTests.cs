/*
 * Exercises the gift card and loyalty rules through their static engines and catalogue helpers.
 * Each test builds plain entities or JSON text, calls one engine method and compares the result
 * with expected øre amounts, unit counts or Danish user messages. The Program and Line helpers
 * give every loyalty test the same base program: one excluded group and 10 points per krone. The
 * loyalty lines they create are what Earn, Reverse and PlanReward all consume. A and B stand for
 * two item ids, and Now is a fixed UTC instant, so the expiry and validity checks are repeatable.
 */
using Pos.Domain.Entities;
using Pos.Domain.GiftCards;
using Pos.Domain.Loyalty;

namespace Pos.Domain.Tests;

/// <summary>Gift cards and loyalty.</summary>
public class GiftCardAndLoyaltyTests
{
    /// <summary>
    /// Item ids A and B and the excluded group id are random for each run, so the tests rely only
    /// on which id is which, never on a value.
    /// </summary>
    static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid(), Excluded = Guid.NewGuid();
    static readonly DateTime Now = new(2026, 6, 1, 12, 0, 0, DateTimeKind.Utc);

    [Fact]
    public void GiftCardBalanceExpiryAndRedeem()
    {
        // The balance is the sum of the entry amounts in øre: 20000 + (−5000) = 15000.
        Assert.Equal(15000, GiftCardEngine.Balance([new GiftCardEntry { AmountOre = 20000 }, new GiftCardEntry { AmountOre = -5000 }]));
        var card = new GiftCard();
        // Redemption is allowed while pending øre stay below the balance: 14999 of 15000 passes,
        // and 15000 is reported as used up.
        Assert.Null(GiftCardEngine.RedeemProblem(card, 15000, Now, pendingOre: 14999));
        Assert.Equal("Gavekortet er brugt op", GiftCardEngine.RedeemProblem(card, 15000, Now, pendingOre: 15000));
        // An expiry equal to the check time already counts as expired, while one tick earlier it
        // does not, so the boundary is inclusive.
        card.ExpiresAt = Now;
        Assert.Equal("Gavekortet er udløbet", GiftCardEngine.RedeemProblem(card, 15000, Now));
        Assert.False(GiftCardEngine.IsExpired(card, Now.AddTicks(-1)));
        // The card is now both expired and cancelled at the same instant, and the cancellation
        // message wins.
        card.CancelledAt = Now;
        Assert.Equal("Gavekortet er annulleret", GiftCardEngine.RedeemProblem(card, 15000, Now));
        Assert.Equal("Gavekortet findes ikke", GiftCardEngine.RedeemProblem(null, 15000, Now));
        // ExpiryMonths is added as calendar months, so 36 months lands on the same clock time
        // three years later. A type with no ExpiryMonths gives null, which means no expiry date.
        Assert.Equal(new DateTime(2029, 6, 1, 12, 0, 0), GiftCardEngine.ExpiresAt(new GiftCardType { ExpiryMonths = 36 }, Now));
        Assert.Null(GiftCardEngine.ExpiresAt(new GiftCardType(), Now));
        // All three cases fit taking the smaller of the third argument and what is left of the
        // first after the second, floored at zero. For example, min(4000, 5000 − 2000) gives 3000,
        // and 5000 − 6000 is floored to 0.
        Assert.Equal((3000L, 2000L, 0L), (GiftCardEngine.BackOnCard(5000, 2000, 4000), GiftCardEngine.BackOnCard(5000, 0, 2000), GiftCardEngine.BackOnCard(5000, 6000, 100)));
        // Øre are shown as kroner with Danish separators: 123450 becomes 1.234,50. A zero balance
        // gets its own text instead of an amount.
        Assert.Equal(("rest 1.234,50 kr", "brugt op"), (GiftCardEngine.BalanceText(123450), GiftCardEngine.BalanceText(0)));
        var id = Guid.NewGuid();
        // Applying IssueEntryId twice returns the starting id, so the mapping can be undone. The
        // mapping also differs from the clip-card one for the same id, so the two kinds of derived
        // id do not collide.
        Assert.Equal(id, GiftCardEngine.IssueEntryId(GiftCardEngine.IssueEntryId(id)));
        Assert.NotEqual(ClipCards.ClipCardEngine.IssueUseId(id), GiftCardEngine.IssueEntryId(id));
    }

    [Fact]
    public void GiftCardTypesReadValidateAndName()
    {
        // MaxAmount is given in kroner, while AmountProblem takes øre. So 500 kr accepts 50000 øre
        // and rejects 50001 øre, and zero is always rejected.
        var type = new GiftCardType { Name = "Gave", MaxAmount = 500m, Purpose = GiftCardPurposes.Multi, VatRate = 25 };
        Assert.Equal("Beløbet skal være over 0 kr.", type.AmountProblem(0));
        Assert.Equal("Gavekortet må højst være på 500 kr.", type.AmountProblem(50001));
        Assert.Null(type.AmountProblem(50000));
        // A multi-purpose type sells with VAT 0 even though VatRate is 25, because that VAT is
        // charged at redemption instead.
        Assert.Equal(0, type.SaleVatRate);
        Assert.Equal("Gave (valgfrit beløb)", GiftCardTypes.ItemName(type, null));
        // 99.985 kr is shown as 99,99, so the midpoint rounds up rather than to the even digit.
        Assert.Equal("Gave 99,99 kr", GiftCardTypes.ItemName(type, 99.985m));

        // The elements with no id and the null element are dropped. The unknown purpose falls back
        // to single and the null items list becomes empty, so one valid type remains.
        var read = GiftCardTypes.FromJsonOrEmpty($"[{{\"id\":\"{A}\",\"name\":\"Gave\",\"values\":[200],\"purpose\":\"weird\",\"items\":null}},{{\"name\":\"uden id\"}},null]");
        Assert.Equal(("single", 0), (Assert.Single(read).Purpose, read[0].Items.Count));
        Assert.Empty(GiftCardTypes.Validate(read));
        // Writing with ToJson and reading the result back keeps the type id.
        Assert.Equal(A, GiftCardTypes.FromJsonOrEmpty(GiftCardTypes.ToJson(read))[0].Id);
        Assert.False(GiftCardTypes.IsValidJson("[{"));
        // Messages come for each type in field order, and the duplicate-name message comes last.
        // "Gave" and " gave " clash, so names are compared after trimming and ignoring case. 200
        // and 200.00m count as the same fixed value. The free-amount type needs no fixed values
        // and so adds no message of its own.
        Assert.Equal(
            ["Gave: angiv mindst én fast værdi, eller tillad valgfrit beløb.", "X: en fast værdi skal være over 0 kr og højst 50.000 kr.", "X: den samme faste værdi står flere gange.",
             "X: mindste beløb skal være over 0 kr (eller tomt).", "X: mindste beløb er større end højeste beløb.", "X: udløb skal være mellem 1 og 120 måneder (eller tomt = ingen udløbsdato).",
             "X: vælg enkeltformål eller flerformål.", "X: momssatsen skal være 25 % eller 0 %.", "Navnet Gave bruges af flere gavekort-typer."],
            GiftCardTypes.Validate([new() { Name = "Gave" }, new() { Name = " gave ", FreeAmount = true },
                new() { Name = "X", Values = [200, 200.00m, 50000.01m], MinAmount = 500000.01m, MaxAmount = 10, ExpiryMonths = 121, Purpose = "both", VatRate = 12 }]));
    }

    [Fact]
    public void GiftCardProvidersCodesAndValidation()
    {
        // The code is upper-cased, æ/ø/å become AE/OE/AA, other characters are removed and the
        // result is cut to 12 characters. A name that starts with a digit gets a leading X, and a
        // name with no usable characters gives an empty code.
        Assert.Equal(("AEBLEOEAA", "X7ELEVEN", "GAVEKORTETDK", ""), (GiftCardProviders.CodeFrom("Æble Ø å"), GiftCardProviders.CodeFrom("7-Eleven"), GiftCardProviders.CodeFrom("gavekortet.dk A/S"), GiftCardProviders.CodeFrom("!!")));
        // A valid code starts with an upper-case letter, then has letters and digits only, and is
        // at most 12 characters long. Lower case and a 13th character are both rejected.
        Assert.True(GiftCardProviders.IsValidCode("ABC1"));
        Assert.False(GiftCardProviders.IsValidCode("1ABC"));
        Assert.False(GiftCardProviders.IsValidCode("abc"));
        Assert.False(GiftCardProviders.IsValidCode("ABCDEFGHIJKLM"));
        // A null purpose reads as single, and the SKU is built from the code as GAVEKORT-<code>.
        var read = GiftCardProviders.FromJsonOrEmpty($"[{{\"id\":\"{A}\",\"name\":\"Udbyder\",\"code\":\"UDB\",\"purpose\":null}},null]");
        Assert.Equal(("single", "GAVEKORT-UDB"), (read[0].Purpose, read[0].Sku));
        Assert.Empty(GiftCardProviders.Validate(read));
        // Text that is not JSON reads as an empty list, and an empty string is accepted as valid
        // settings.
        Assert.Empty(GiftCardProviders.FromJsonOrEmpty("x"));
        Assert.True(GiftCardProviders.IsValidJson(""));
        // The first two providers share the code UDB and produce the trailing duplicate message.
        // Both nameless providers report the missing name, and only the third one fails the code
        // and VAT checks, so its later messages carry the "(uden navn)" prefix.
        Assert.Equal(["En gavekort-udbyder mangler et navn.", "En gavekort-udbyder mangler et navn.", "(uden navn): koden skal være 1–12 tegn (A–Z og 0–9) og starte med et bogstav.",
                      "(uden navn): momssatsen skal være 25 % eller 0 %.", "Koden UDB bruges af flere udbydere."],
            GiftCardProviders.Validate([read[0], new() { Code = "UDB" }, new() { Code = "1", VatRate = 12 }]));
    }

    [Fact]
    public void GiftCardNumbersPurposesAndLineKinds()
    {
        Assert.Equal("G0000000001K", GiftCardNumbers.Normalize("g-000 000 000I-K"));
        Assert.Null(GiftCardNumbers.Normalize("G0000000001J"));
        Assert.Null(GiftCardNumbers.Normalize("K0000000001K"));
        Assert.True(GiftCardNumbers.IsCardNumber(GiftCardNumbers.Generate()));
        // Display groups the 12 characters four by four, and Masked keeps only the last four.
        // BearerCardNumbers.Display returns a short value unchanged.
        Assert.Equal(("G000 0000 001K", "**** **** 001K", "G12"), (GiftCardNumbers.Display("G0000000001K"), GiftCardNumbers.Masked("G0000000001K"), BearerCardNumbers.Display("G12")));
        // The bearer form works with any prefix letter that is passed in, and lower-case input is
        // accepted.
        Assert.Equal("X0000000001K", BearerCardNumbers.Normalize("x0000000001k", 'X'));
        // Purpose names are case-sensitive: "Multi" is not recognised and falls back to single.
        Assert.Equal(("multi", "single", "Flerformål (moms ved indløsning)"), (GiftCardPurposes.Normalize("multi"), GiftCardPurposes.Normalize("Multi"), GiftCardPurposes.Label("multi")));
        // An external gift card line is a minus line but is not one of the card kinds this system
        // issues. A redemption line does not count as a sale.
        Assert.True(GiftCardLineKinds.IsMinusLine("externalGiftCard"));
        Assert.False(GiftCardLineKinds.IsSale("giftCardRedeemed"));
        Assert.DoesNotContain("externalGiftCard", GiftCardLineKinds.Own);
    }

    /// <summary>
    /// This is the shared base program: counting visits with a free-item reward, one excluded group
    /// and 10 points per krone. Each test adjusts its own copy.
    /// </summary>
    static LoyaltyProgram Program(string counter = LoyaltyProgram.CountVisits, string reward = LoyaltyProgram.RewardFreeItem) =>
        new() { Name = "Klub", Counter = counter, Reward = reward, ExcludedGroupIds = [Excluded], PointsPerKrone = 10 };

    /// <summary>
    /// This builds a LoyaltyLine of quantity × unit price in øre, minus a whole-line discount. The
    /// item defaults to A, and the prepaid and reward flags mark lines that Earn treats
    /// differently.
    /// </summary>
    static LoyaltyLine Line(string key, long price, int qty = 1, long discount = 0, Guid? group = null, Guid? item = null, bool prepaid = false, bool reward = false) =>
        new(key, item ?? A, group, qty, price, discount, IsPrepaid: prepaid, IsReward: reward);

    [Fact]
    public void LoyaltyEarningAndReversal()
    {
        var visits = Program();
        visits.MinSpend = 100m;
        // With a 100 kr minimum spend, line a counts 3 × 5000 − 3000 = 12000 øre. The
        // excluded-group line and the reward line add nothing, and 12000 reaches the 10000
        // minimum, so the result is one visit.
        Assert.Equal(new LoyaltyUnits(1, 12000), LoyaltyEngine.Earn(visits, [Line("a", 5000, 3, discount: 3000), Line("x", 9000, group: Excluded), Line("r", 500, reward: true)]));
        // A prepaid line of −3000 lowers the counted amount to 9000. That is below the minimum, so
        // no visit is earned but the amount is still reported.
        Assert.Equal(new LoyaltyUnits(0, 9000), LoyaltyEngine.Earn(visits, [Line("a", 12000), Line("p", -3000, prepaid: true)]));
        Assert.Equal(new LoyaltyUnits(0, 0), LoyaltyEngine.Earn(visits, [Line("x", 9000, group: Excluded)]));

        var points = Program(LoyaltyProgram.CountAmount);
        // 5079 øre is 50.79 kr, and at 10 points per krone that is 507.9, which is cut down to 507
        // points. A negative amount gives 0.
        Assert.Equal(507, LoyaltyEngine.PointsFor(points, 5079));
        Assert.Equal(0, LoyaltyEngine.PointsFor(points, -100));
        var earned = LoyaltyEngine.Earn(points, [Line("a", 5079)]);
        Assert.Equal(new LoyaltyUnits(507, 5079), earned);
        // Returning 2000 øre takes back the points those øre earned (200). The second return of
        // 4000 would take 400 points, but it is capped at the 507 − 200 = 307 points still
        // unreversed.
        var first = LoyaltyEngine.Reverse(points, earned, default, [Line("a", 2000)]);
        Assert.Equal(new LoyaltyUnits(200, 2000), first);
        Assert.Equal(new LoyaltyUnits(307, 4000), LoyaltyEngine.Reverse(points, earned, first, [Line("a", 4000)]));
        // Once the whole earned amount has already been reversed, a further return reverses
        // nothing.
        Assert.Equal(new LoyaltyUnits(0, 0), LoyaltyEngine.Reverse(points, earned, new LoyaltyUnits(507, 5079), [Line("a", 1)]));

        var items = Program(LoyaltyProgram.CountItems);
        // An item-counting program with no ItemIds counts no line. Once A is listed, line a adds
        // its quantity of 3 and the line for item B is ignored.
        Assert.False(LoyaltyEngine.Counts(items, Line("a", 100)));
        items.ItemIds = [A];
        Assert.Equal(new LoyaltyUnits(3, 300), LoyaltyEngine.Earn(items, [Line("a", 100, 3), Line("b", 100, item: B)]));
        // 3 units were earned and 1 was already reversed, so returning 3 more reverses only the
        // remaining 2.
        Assert.Equal(new LoyaltyUnits(2, 300), LoyaltyEngine.Reverse(items, new LoyaltyUnits(3, 300), new LoyaltyUnits(1, 100), [Line("a", 100, 3)]));
        // A partial return of 5000 out of 12000 keeps the visit and reports only the returned øre.
        // Returning all 12000 takes the visit back.
        Assert.Equal(new LoyaltyUnits(0, 5000), LoyaltyEngine.Reverse(visits, new LoyaltyUnits(1, 12000), default, [Line("a", 5000)]));
        Assert.Equal(new LoyaltyUnits(1, 12000), LoyaltyEngine.Reverse(visits, new LoyaltyUnits(1, 12000), default, [Line("a", 12000)]));
    }

    /// <summary>
    /// This builds a ledger entry with only units, kind and time set, which is all the balance and
    /// expiry rules read.
    /// </summary>
    static LoyaltyEntry Entry(long units, string kind, DateTime at) => new() { Units = units, Kind = kind, At = at };

    [Fact]
    public void LoyaltyBalanceAndExpiryIgnoreAdjustments()
    {
        var p = Program();
        p.ExpiryMonths = 6;
        // Earn 8 and redeem −2 are member activity. Adjust +3 and reverse −1 are system
        // corrections that should not renew the expiry clock.
        var entries = new List<LoyaltyEntry> { Entry(8, "earn", Now.AddMonths(-7)), Entry(-2, "redeem", Now.AddMonths(-6)), Entry(3, "adjust", Now.AddMonths(-1)), Entry(-1, "reverse", Now) };
        // The balance sums every entry: 8 − 2 + 3 − 1 = 8.
        Assert.Equal(8, LoyaltyEngine.Balance(entries));
        // The last activity is the redemption six months back, so the later adjust and reverse
        // entries do not count as activity.
        Assert.Equal(Now.AddMonths(-6), LoyaltyEngine.LastActivity(entries));
        // With a 6-month expiry and last activity exactly 6 months before Now, all 8 units have
        // expired and none are available. A day earlier, all 8 are still available.
        Assert.Equal(8, LoyaltyEngine.ExpiredUnits(p, entries, Now));
        Assert.Equal(0, LoyaltyEngine.Available(p, entries, Now));
        Assert.Equal(8, LoyaltyEngine.Available(p, entries, Now.AddDays(-1)));
        // An adjustment alone never expires, and a negative earn entry produces no expired units.
        Assert.Equal(0, LoyaltyEngine.ExpiredUnits(p, [Entry(5, "adjust", Now.AddYears(-2))], Now));
        Assert.Equal(0, LoyaltyEngine.ExpiredUnits(p, [Entry(-5, "earn", Now.AddYears(-2))], Now));
        p.ExpiryMonths = null;
        Assert.Equal(0, LoyaltyEngine.ExpiredUnits(p, entries, Now));
        // Rewards are whole multiples of the threshold: 25 units at threshold 10 give 2. A
        // negative balance gives 0, and a zero threshold also gives 0 instead of dividing.
        Assert.Equal((2L, 0L, 0L), (LoyaltyEngine.RewardsFor(p, 25), LoyaltyEngine.RewardsFor(p, -10), LoyaltyEngine.RewardsFor(new LoyaltyProgram { Threshold = 0 }, 25)));
        Assert.Equal("Justeret", LoyaltyEntryKinds.Label("adjust"));
    }

    [Fact]
    public void LoyaltyRewardPlans()
    {
        var free = Program();
        // The free item is the cheapest line without a discount: the discounted 1000 øre line is
        // passed over for the 3000 line. Only one unit is made free even though that line has a
        // quantity of 2.
        var plan = LoyaltyEngine.PlanReward(free, [Line("dyr", 9000), Line("billig", 3000, 2), Line("rabat", 1000, discount: 100)]);
        Assert.Equal([new LoyaltyRewardPart("billig", 3000, true)], plan.Parts);
        free.RewardItemId = B;
        // With a RewardItemId set, the plan asks for that item to be added instead of freeing a
        // basket line.
        Assert.Equal(B, LoyaltyEngine.PlanReward(free, [Line("a", 1000)]).AddItemId);
        Assert.Equal("Læg en vare, der giver stempler, i kurven først", LoyaltyEngine.PlanReward(Program(), [Line("x", 1000, group: Excluded)]).Problem);

        var amount = Program(reward: LoyaltyProgram.RewardAmountOff);
        amount.RewardAmount = 10m;
        // The 10 kr reward is split over the counting lines only (300 + 700), and the excluded
        // line gets no share.
        var split = LoyaltyEngine.PlanReward(amount, [Line("a", 300), Line("b", 700), Line("x", 500, group: Excluded)]);
        Assert.Equal([new LoyaltyRewardPart("a", 300, false), new LoyaltyRewardPart("b", 700, false)], split.Parts);
        Assert.Equal(1000, split.TotalOre);
        // The amount off is capped at the counting total, so an 800 øre basket gets 800 øre and
        // not the full 1000.
        Assert.Equal(800, LoyaltyEngine.PlanReward(amount, [Line("a", 800)]).TotalOre);

        var percent = Program(reward: LoyaltyProgram.RewardPercentOff);
        percent.RewardPercent = 15;
        // 15 % of line a's 3 × 101 = 303 øre is 45.45, which is given as 45 whole øre. 15 % of
        // 1000 is 150.
        Assert.Equal([new LoyaltyRewardPart("a", 45, false), new LoyaltyRewardPart("b", 150, false)], LoyaltyEngine.PlanReward(percent, [Line("a", 101, 3), Line("b", 1000)]).Parts);
        Assert.Equal("Ingen linjer i kurven kan få rabatten", LoyaltyEngine.PlanReward(percent, [Line("a", 100, reward: true)]).Problem);
        Assert.Equal("Ukendt belønning", LoyaltyEngine.PlanReward(Program(reward: "x"), [Line("a", 100)]).Problem);
    }

    [Fact]
    public void LoyaltyAdjustmentLimits()
    {
        var p = Program();
        p.Threshold = 12;
        // The per-adjustment maximum is twice the threshold (12 → 24), but never less than 10, as
        // the threshold 3 case shows.
        Assert.Equal((24L, 10L), (LoyaltyEngine.MaxAdjustment(p), LoyaltyEngine.MaxAdjustment(new LoyaltyProgram { Threshold = 3 })));
        // The arguments are program, units, reason, current balance and adjustments made today.
        // Taking 4 units from a balance of 4 is allowed because the balance reaches zero, not
        // below.
        Assert.Null(LoyaltyEngine.AdjustmentProblem(p, -4, "Fejl", 4, 4));
        Assert.Equal("Skriv et antal forskelligt fra 0.", LoyaltyEngine.AdjustmentProblem(p, 0, "Fejl", 0, 0));
        // The reason is trimmed first, so a two-character reason is rejected while a
        // four-character one passes.
        Assert.Equal("Skriv en årsag til justeringen.", LoyaltyEngine.AdjustmentProblem(p, 1, " ab ", 0, 0));
        Assert.Equal("Højst 24 stempler pr. justering.", LoyaltyEngine.AdjustmentProblem(p, -25, "Fejl", 100, 0));
        Assert.Equal("Saldoen kan ikke blive negativ ved en justering (saldo 3).", LoyaltyEngine.AdjustmentProblem(p, -4, "Fejl", 3, 0));
        // Five adjustments already made today block a sixth.
        Assert.Equal("Højst 5 justeringer pr. medlem pr. døgn.", LoyaltyEngine.AdjustmentProblem(p, 1, "Fejl", 0, 5));
    }

    [Fact]
    public void LoyaltyProgramTextsAndValidity()
    {
        var p = Program(reward: LoyaltyProgram.RewardAmountOff);
        p.RewardAmount = 50m;
        // The threshold defaults to 10 here. 20 stamps report two rewards ready, and exactly 10
        // reports one.
        Assert.Equal(("7 af 10 stempler", "20 af 10 stempler – 2 belønninger klar", "10 af 10 stempler – belønning klar"), (p.StatusText(7), p.StatusText(20), p.StatusText(10)));
        Assert.Equal(("50 kr rabat", "Klub: 50 kr"), (p.RewardText(), p.DiscountLabel));
        Assert.Equal(("gratis kaffe", "Klub: 15 %"), (Program().RewardText("kaffe"), new LoyaltyProgram { Name = "Klub", Reward = "percent", RewardPercent = 15m }.DiscountLabel));
        // Only 1 and −1 take the singular unit name, so −1 stamp is also singular.
        Assert.Equal(("point", "stempel"), (Program(LoyaltyProgram.CountAmount).UnitName(1), Program().UnitName(-1)));
        // For a visit program, a 3000 øre free item against 3000 øre visits gives 9.1 %. With a
        // zero item value the visit program returns null, while an amount program with threshold
        // 100 and 2 points per krone rates 20 %.
        Assert.Equal(9.1m, Program().EffectiveRebatePercent(3000, 3000));
        var points = Program(LoyaltyProgram.CountAmount);
        points.Threshold = 100; points.PointsPerKrone = 2;
        Assert.Equal(20m, points.EffectiveRebatePercent(0, 1000));
        Assert.Null(Program().EffectiveRebatePercent(0, 1000));
        var shop = Guid.NewGuid();
        // Earning is limited to the listed shop and the time window: ValidFrom is inclusive and
        // ValidTo exclusive. Redemption still works after ValidTo but never before ValidFrom or
        // without a shop.
        var dated = new LoyaltyProgram { ShopIds = [shop], ValidFrom = Now, ValidTo = Now.AddDays(1) };
        Assert.True(dated.IsEarningAt(Now, shop));
        Assert.False(dated.IsEarningAt(Now.AddDays(1), shop));
        Assert.True(dated.IsRedeemableAt(Now.AddDays(9), shop));
        Assert.False(dated.IsRedeemableAt(Now, null));
        Assert.False(dated.IsRedeemableAt(Now.AddTicks(-1), shop));
    }

    [Fact]
    public void LoyaltySettingsAndMemberCodes()
    {
        // The unknown counter falls back to visits, a null reward to freeItem and null group ids
        // to an empty list. The element without an id and the null element are dropped.
        var read = LoyaltyPrograms.FromJsonOrEmpty($"[{{\"id\":\"{A}\",\"name\":\"Klub\",\"counter\":\"stars\",\"reward\":null,\"groupIds\":null}},{{\"name\":\"uden id\"}},null]");
        Assert.Equal(("visits", "freeItem", 0), (Assert.Single(read).Counter, read[0].Reward, read[0].GroupIds.Count));
        Assert.Empty(LoyaltyPrograms.Validate(read));
        Assert.Equal(A, LoyaltyPrograms.FromJsonOrEmpty(LoyaltyPrograms.ToJson(read))[0].Id);
        // A JSON null reads as an empty list.
        Assert.Empty(LoyaltyPrograms.FromJsonOrEmpty("null"));
        Assert.False(LoyaltyPrograms.IsValidJson("[x"));
        // Messages appear for each program in field order, and the duplicate name comes last. "Y"
        // and " y " clash after trimming and ignoring case. A ValidTo equal to ValidFrom is
        // rejected, and the items counter needs groups or items chosen.
        Assert.Equal(
            ["Et program mangler et navn.", "(uden navn): antal point pr. belønning skal være mellem 1 og 1000000.", "(uden navn): point pr. krone skal være mellem 0,01 og 100.",
             "(uden navn): mindstebeløbet kan ikke være negativt.", "(uden navn): rabatbeløbet skal være over 0 kr.", "(uden navn): udløb skal være mellem 1 og 120 måneder (eller tomt = udløber ikke).",
             "(uden navn): Til skal være efter Fra.", "X: ukendt optælling.", "X: ukendt belønning.", "Y: vælg de grupper eller varer, der giver stempler.",
             "Y: rabatten skal være mellem 1 og 100 %.", "Navnet Y bruges af flere programmer."],
            LoyaltyPrograms.Validate([
                new() { Counter = "amount", Threshold = 0, PointsPerKrone = 0, MinSpend = -1, Reward = "amount", ExpiryMonths = 0, ValidFrom = Now, ValidTo = Now },
                new() { Name = "X", Counter = "stars", Reward = "cake" },
                new() { Name = "Y", Counter = "items", Reward = "percent", RewardPercent = 101 },
                new() { Name = " y ", Threshold = 5 }]));
        // Member codes are trimmed, upper-cased and stripped of dashes and spaces, and a letter o
        // is read as a zero. A different final character or a prefix other than M gives null.
        Assert.Equal("M123456780", MemberCodes.Normalize(" m-1234 5678o "));
        Assert.Null(MemberCodes.Normalize("M12345678U"));
        Assert.Null(MemberCodes.Normalize("K123456780"));
        // Freshly generated codes must pass the same check that Normalize applies.
        Assert.True(MemberCodes.IsMemberCode(MemberCodes.Generate()));
    }
}
