/*
 * Pins the booking rules of the domain layer by calling its static helpers and settings types with
 * fixed inputs and checking exact results, including the Danish messages shown to staff and
 * customers. Each fact builds its own data, except for three shared ids and two builders. Policies
 * creates payment settings keyed by item, and Fields creates a form whose keys and options
 * Validate rewrites in place. Because Validate changes that form, the answer-cleaning test must
 * validate first. Expected messages are compared in full and in order, so any change to wording or
 * check order fails here.
 */
using Pos.Domain.Booking;
using Pos.Domain.Entities;

namespace Pos.Domain.Tests;

/// <summary>Status rules, settings, payments, accounts, series, waitlist, forms.</summary>
public class BookingRulesTests
{
    /// <summary>
    /// Random per test run, so the tests only depend on these ids being distinct. Policies keys its
    /// service entries by ItemA and ItemB, and the quote and fee tests look the policies up again
    /// through Shop.
    /// </summary>
    static readonly Guid Shop = Guid.NewGuid(), ItemA = Guid.NewGuid(), ItemB = Guid.NewGuid();

    /// <summary>
    /// PendingPayment holds the time slot but does not count as open. Pinning the count of eight
    /// statuses makes any new status fail here until its labels and rules are checked.
    /// </summary>
    [Fact]
    public void AppointmentStatusRules()
    {
        Assert.True(AppointmentStatus.PendingPayment.HoldsTime());
        Assert.False(AppointmentStatus.PendingPayment.IsOpen());
        Assert.True(AppointmentStatus.CheckedIn.CanCheckout());
        Assert.True(AppointmentStatus.LateCancelled.IsFinal());
        Assert.False(AppointmentStatus.NoShow.HoldsTime());
        Assert.Equal("Aflyst sent", AppointmentStatus.LateCancelled.Label());
        Assert.Equal(8, AppointmentStatuses.All.Length);
    }

    [Fact]
    public void BookingSettingsReadWriteAndValidate()
    {
        var shop = Guid.NewGuid();
        // The shop listed in onlineOffShopIds is turned off while every other shop stays on. The
        // three embed origins cover a bare host, a URL with a path, and a case-variant duplicate.
        var s = BookingSettings.FromJson($"{{\"slotStepMin\":30,\"onlineEnabled\":true,\"onlineOffShopIds\":[\"{shop}\"],\"embedAnySite\":false,\"embedOrigins\":[\"Salon.dk\",\"http://localhost:8080/x\",\"salon.dk\"],\"customerAccounts\":true,\"requireAccount\":true}}");
        Assert.Equal(30, s.EffectiveOnlineStepMin);
        Assert.False(s.OnlineForShop(shop));
        Assert.True(s.OnlineForShop(Guid.NewGuid()));
        Assert.True(s.AccountRequired);
        // Origins are normalised before they are emitted: "Salon.dk" gets https and lower case,
        // the path is cut from the localhost URL, and the repeated salon.dk appears once after
        // 'self'.
        Assert.Equal("'self' https://salon.dk http://localhost:8080", s.FrameAncestors());
        Assert.Equal(30, BookingSettings.FromJson(s.ToJson()).SlotStepMin);
        // Validate checks the list as it is at call time, so an entry added after parsing is still
        // caught. A wildcard host is not accepted as an origin.
        s.EmbedOrigins!.Add("*.x.dk");
        Assert.Equal(["\"*.x.dk\" er ikke en gyldig webadresse (fx https://salon.dk)."], s.Validate());
        // NormalizeOrigin returns null for a non-http scheme and for a name without a dot.
        // Otherwise it trims, lower-cases the host, keeps an explicit port such as 8443 and drops
        // the path.
        Assert.Null(BookingSettings.NormalizeOrigin("ftp://salon.dk"));
        Assert.Null(BookingSettings.NormalizeOrigin("intranet"));
        Assert.Equal("https://salon.dk:8443", BookingSettings.NormalizeOrigin(" https://SALON.dk:8443/book "));
        Assert.Equal("*", new BookingSettings().FrameAncestors());
        Assert.False(new BookingSettings { RequireAccount = true }.AccountRequired);
        Assert.Equal(10, new BookingSettings { OnlineSlotStepMin = 10 }.EffectiveOnlineStepMin);

        // FromJson throws one ArgumentException that joins every problem with spaces, in the order
        // step, horizon, strategy. All three faults in the input are reported together, not just
        // the first.
        var bad = Assert.Throws<ArgumentException>(() => BookingSettings.FromJson("{\"slotStepMin\":7,\"horizonDays\":0,\"anyStaffStrategy\":\"x\"}"));
        Assert.Equal("Tidsinterval skal være 5, 10, 15, 20, 30 eller 60 minutter. Book højst frem skal være 1–366 dage. Ukendt valg for Første ledige.", bad.Message);
        Assert.Equal("Indstillingerne for tidsbestilling kan ikke læses.", Assert.Throws<ArgumentException>(() => BookingSettings.FromJson("null")).Message);
        // FromJsonOrDefault falls back to the defaults (slot step 15) both for invalid values and
        // for JSON that cannot be parsed at all. FromJson throws in both of those cases.
        Assert.Equal(15, BookingSettings.FromJsonOrDefault("{\"slotStepMin\":7}").SlotStepMin);
        Assert.Equal(15, BookingSettings.FromJsonOrDefault("{").SlotStepMin);
        // Limits are: lead time from 0 minutes to 14 days, reminder 0–168 hours, free cancel 0–336
        // hours, and at most 20 embed origins. Twenty-one copies of one host still trip the count,
        // so the check looks at the raw list.
        Assert.Equal(
            ["Tidligst booking skal være mellem 0 minutter og 14 dage.", "Påmindelse skal være 0–168 timer før.", "Tidsinterval online skal være 5, 10, 15, 20, 30 eller 60 minutter.", "Gratis afbud skal være 0–336 timer før.", "Højst 20 websteder må indlejre bookingsiden."],
            new BookingSettings { LeadTimeMin = -1, ReminderHours = 169, OnlineSlotStepMin = 7, FreeCancelHours = 337, EmbedOrigins = Enumerable.Repeat("salon.dk", 21).ToList() }.Validate());
    }

    [Fact]
    public void PaymentSettingsPickPolicyAndValidate()
    {
        var json = $"{{\"default\":{{\"mode\":\"optional\"}},\"services\":{{\"{ItemA}\":{{\"mode\":\"deposit\",\"depositPercent\":20,\"cardOnFile\":\"whenNoPrepayment\",\"noShowFeeOre\":20000}}}}}}";
        var settings = BookingPaymentSettings.FromJson(json);
        Assert.Equal(OnlinePaymentMode.Deposit, settings.PolicyFor(Shop, ItemA).Mode);
        Assert.Equal(OnlinePaymentMode.Optional, settings.PolicyFor(Shop, ItemB).Mode);
        Assert.True(settings.AnyOnline);
        Assert.False(new BookingPaymentSettings().AnyOnline);
        Assert.Equal(CardOnFileMode.WhenNoPrepayment, BookingPaymentSettings.FromJson(settings.ToJson()).PolicyFor(Shop, ItemA).CardOnFile);
        Assert.Contains("\"mode\":\"deposit\"", settings.ToJson());

        // Errors are labelled by level, "Standard" for the default and "Butik" for a shop. A fee
        // of 50 øre is below the 1 kr minimum, the string cardOnFile is not a known mode, and
        // requiring a saved card without any fee is rejected too.
        var bad = "{\"default\":{\"mode\":\"reservationFee\",\"feeOre\":50},\"shops\":{\"" + Shop + "\":{\"mode\":\"cardOnFile\",\"cardOnFile\":\"required\"}}}";
        Assert.Equal("Standard: reservationsgebyret skal være 1–10.000 kr. Butik: ukendt betalingsform. Butik: \"Gem kort ved booking\" kræver et udeblivelsesgebyr eller et gebyr ved sen aflysning.",
            Assert.Throws<ArgumentException>(() => BookingPaymentSettings.FromJson(bad)).Message);
        Assert.Equal(OnlinePaymentMode.None, BookingPaymentSettings.FromJsonOrDefault(bad).Default.Mode);
        Assert.Equal("Indstillingerne for betaling kan ikke læses.", Assert.Throws<ArgumentException>(() => BookingPaymentSettings.FromJson("[")).Message);
        // A null default is read as the None policy rather than treated as an error.
        Assert.Equal(OnlinePaymentMode.None, BookingPaymentSettings.FromJson("{\"default\":null}").Default.Mode);
    }

    [Fact]
    public void PaymentPolicyValidateDescribeAndCopy()
    {
        Assert.Empty(PaymentPolicy.None.Validate("Standard"));
        // Validate prefixes each message with the caller's label, here "X". A deposit needs either
        // a fixed amount or a percent.
        Assert.Equal(["X: skriv depositum som beløb eller procent."], new PaymentPolicy { Mode = OnlinePaymentMode.Deposit }.Validate("X"));
        // Messages come in this order: no-show percent, late-cancel fee, deposit percent. A
        // percent of 0 is out of range even when a fixed amount is also set, and 99 øre is below
        // the 1 kr floor.
        Assert.Equal(
            ["X: udeblivelsesgebyr i procent skal være 1–100.", "X: gebyret ved sen aflysning skal være 1–10.000 kr.", "X: depositum i procent skal være 1–100."],
            new PaymentPolicy { Mode = OnlinePaymentMode.Deposit, DepositPercent = 0, DepositFixedOre = 5, NoShowFeePercent = 101, LateCancelFeeOre = 99 }.Validate("X"));
        Assert.Equal(["X: skriv reservationsgebyret i kr."], new PaymentPolicy { Mode = OnlinePaymentMode.ReservationFee }.Validate("X"));
        // An undefined CardOnFile value yields two errors, the unknown-mode one and the
        // missing-fee one.
        Assert.Equal(["X: ukendt valg for at gemme kort.", "X: \"Gem kort ved booking\" kræver et udeblivelsesgebyr eller et gebyr ved sen aflysning."],
            new PaymentPolicy { CardOnFile = (CardOnFileMode)7 }.Validate("X"));
        // A late-cancel percent alone satisfies the fee requirement for a required saved card.
        Assert.Empty(new PaymentPolicy { CardOnFile = CardOnFileMode.Required, LateCancelFeePercent = 10 }.Validate("X"));

        Assert.Equal("Reservationsgebyr 150 kr (trækkes ikke fra prisen)", new PaymentPolicy { Mode = OnlinePaymentMode.ReservationFee, FeeOre = 15000 }.Describe());
        // When both a percent and a fixed amount are set, the text shows the percent.
        Assert.Equal("Depositum 20 %", new PaymentPolicy { Mode = OnlinePaymentMode.Deposit, DepositPercent = 20, DepositFixedOre = 100 }.Describe());
        Assert.Equal("Depositum 245,50 kr", new PaymentPolicy { Mode = OnlinePaymentMode.Deposit, DepositFixedOre = 24550 }.Describe());
        Assert.Equal("Betaling i salonen", PaymentPolicy.None.Describe());
        var withFees = new PaymentPolicy { CardOnFile = CardOnFileMode.Required, NoShowFeePercent = 50, NoShowFeeOre = 100, LateCancelFeeOre = 25000 };
        // The no-show percent is shown in preference to NoShowFeeOre, and 25000 øre becomes 250
        // kr. The parts are joined with " · ".
        Assert.Equal("Kort gemmes ved booking · udeblivelsesgebyr 50 % · gebyr ved sen aflysning 250 kr", withFees.DescribeCardAndFees());
        // Copy gives an independent object: changing the copy's percent leaves the original at 50,
        // while the other fields carry over.
        var copy = withFees.Copy();
        copy.NoShowFeePercent = 10;
        Assert.Equal((50, CardOnFileMode.Required, 25000L), (withFees.NoShowFeePercent, copy.CardOnFile, copy.LateCancelFeeOre!.Value));
    }

    /// <summary>
    /// Only service entries are set, and ItemB falls back to PaymentPolicy.None. With no default or
    /// shop policy, every other item has no online payment.
    /// </summary>
    static BookingPaymentSettings Policies(PaymentPolicy a, PaymentPolicy? b = null) => new()
    {
        Services = new() { [ItemA] = a, [ItemB] = b ?? PaymentPolicy.None },
    };

    [Fact]
    public void QuoteDepositByPercentAndSplitByVat()
    {
        // ItemA costs 10000 at 25 % VAT and has a 5000 option at 0 %. ItemB costs 30000 and has no
        // policy, so the visit totals 45000.
        var lines = new List<QuoteLine> { new(ItemA, "Farve", 10000, 25, [new QuoteOption(Guid.NewGuid(), "Kur", 5000, 0)]), new(ItemB, "Klip", 30000, 25) };
        // A 33 % deposit applies only to ItemA's 15000, giving 4950. That sum is split by VAT rate
        // in proportion: 5000/15000 of it is 1650 at 0 %, and 10000/15000 is 3300 at 25 %.
        var quote = PaymentPolicyCalculator.Quote(Policies(new PaymentPolicy { Mode = OnlinePaymentMode.Deposit, DepositPercent = 33 }), Shop, lines);
        Assert.Equal((OnlinePaymentMode.Deposit, 4950L, 0L, 45000L), (quote.Mode, quote.RequiredOre, quote.OptionalOre, quote.VisitOre));
        Assert.Equal([new PrepaymentPart(ItemA, "Farve", 0, 1650), new PrepaymentPart(ItemA, "Farve", 25, 3300)], quote.Parts);
        Assert.True(quote.Required);
    }

    [Fact]
    public void QuoteFixedDepositIsSharedOnceOverItsLines()
    {
        // Both lines carry a fixed deposit. The quote asks for 50000, not 50000 + 30000, and
        // spreads it 2:1 by price (40000:20000) into 33333 and 16667, which still sum to 50000.
        var lines = new List<QuoteLine> { new(ItemA, "A", 40000, 25), new(ItemB, "B", 20000, 25) };
        var quote = PaymentPolicyCalculator.Quote(Policies(
            new PaymentPolicy { Mode = OnlinePaymentMode.Deposit, DepositFixedOre = 50000 },
            new PaymentPolicy { Mode = OnlinePaymentMode.Deposit, DepositFixedOre = 30000 }), Shop, lines);
        Assert.Equal(50000, quote.RequiredOre);
        Assert.Equal([33333L, 16667L], quote.Parts.Select(p => p.AmountOre));
        // When only ItemA has a deposit, the 90000 request is capped at that line's price of
        // 40000.
        var capped = PaymentPolicyCalculator.Quote(Policies(new PaymentPolicy { Mode = OnlinePaymentMode.Deposit, DepositFixedOre = 90000 }), Shop, lines);
        Assert.Equal(40000, capped.RequiredOre);
    }

    [Fact]
    public void QuoteReservationFeeOptionalAndNone()
    {
        var lines = new List<QuoteLine> { new(ItemA, "A", 40000, 25), new(ItemB, "B", 20000, 0) };
        // The fee appears as one part with an empty item id, rather than being spread over the
        // lines.
        var fee = PaymentPolicyCalculator.Quote(Policies(new PaymentPolicy { Mode = OnlinePaymentMode.ReservationFee, FeeOre = 10000 }, new PaymentPolicy { Mode = OnlinePaymentMode.Optional }), Shop, lines);
        Assert.Equal((OnlinePaymentMode.ReservationFee, 10000L), (fee.Mode, fee.RequiredOre));
        Assert.Equal([new PrepaymentPart(Guid.Empty, "Reservationsgebyr", 25, 10000)], fee.Parts);
        // A required amount elsewhere beats the fee.
        var full = PaymentPolicyCalculator.Quote(Policies(new PaymentPolicy { Mode = OnlinePaymentMode.ReservationFee, FeeOre = 10000 }, new PaymentPolicy { Mode = OnlinePaymentMode.Full }), Shop, lines);
        Assert.Equal((OnlinePaymentMode.Full, 20000L), (full.Mode, full.RequiredOre));
        // When ItemA's policy is optional, the optional amount covers the whole visit of 60000,
        // including ItemB with policy None. Nothing is required.
        var optional = PaymentPolicyCalculator.Quote(Policies(new PaymentPolicy { Mode = OnlinePaymentMode.Optional }), Shop, lines);
        Assert.Equal((0L, 60000L, true, false), (optional.RequiredOre, optional.OptionalOre, optional.CanPayOnline, optional.Required));
        Assert.Equal([40000L, 20000L], optional.Parts.Select(p => p.AmountOre));
        // Empty settings give no online payment at all.
        Assert.False(PaymentPolicyCalculator.Quote(new BookingPaymentSettings(), Shop, lines).CanPayOnline);
    }

    [Fact]
    public void SplitRefundCapAndPlatformFeeKeepTheSums()
    {
        // Split keeps the sum exact. 100 over weights 1,1,1 gives 34,33,33 with the extra øre
        // going first, and a negative total mirrors this. Zero weights get nothing, unless every
        // weight is zero, in which case the whole amount goes first.
        Assert.Equal([34L, 33L, 33L], PaymentPolicyCalculator.Split(100, [1, 1, 1]));
        Assert.Equal([-34L, -33L, -33L], PaymentPolicyCalculator.Split(-100, [1, 1, 1]));
        Assert.Equal([0L, 100L], PaymentPolicyCalculator.Split(100, [0, 5]));
        Assert.Equal([100L, 0L], PaymentPolicyCalculator.Split(100, [0, 0]));
        // The refund of 3000 is split over the 15001 paid: 10000 and 5000 round to 2000 and 1000.
        // The 1-øre part's share rounds to zero and is left out of the result.
        var parts = new List<PrepaymentPart> { new(ItemA, "A", 25, 10000), new(ItemA, "A", 0, 5000), new(ItemB, "B", 25, 1) };
        Assert.Equal([new PrepaymentPart(ItemA, "A", 25, 2000), new PrepaymentPart(ItemA, "A", 0, 1000)], PaymentPolicyCalculator.RefundParts(parts, 3000));
        // Cap scales negative amounts so their size fits the limit: 400 scaled to 200 gives -150
        // and -50, and the 200 that could not be covered is returned as the shortfall. A limit of
        // 500 keeps both amounts and leaves no shortfall.
        var (capped, shortfall) = PrepaymentSettlement.Cap([-300, -100], 200);
        Assert.Equal([-150L, -50L], capped);
        Assert.Equal(200, shortfall);
        var (kept, none) = PrepaymentSettlement.Cap([-300, -100], 500);
        Assert.Equal([-300L, -100L], kept);
        Assert.Equal(0, none);
        // 350 matches 2.5 % of 10000 plus 100. The fee never exceeds the amount (100 for an amount
        // of 100), and it is 0 for a negative amount.
        Assert.Equal(350, PaymentPolicyCalculator.PlatformFee(10000, 250, 100));
        Assert.Equal(100, PaymentPolicyCalculator.PlatformFee(100, 20000, 50));
        Assert.Equal(0, PaymentPolicyCalculator.PlatformFee(-5, 250, 100));
        // Normalize only accepts exact kind names, so a difference in case gives null.
        Assert.Equal("giftCardSale", PrepaymentLineKinds.Normalize("giftCardSale"));
        Assert.Equal("prepaymentRefund", PrepaymentLineKinds.Normalize("prepaymentRefund"));
        Assert.Null(PrepaymentLineKinds.Normalize("Prepayment"));
    }

    [Fact]
    public void CardOnFileAndCancelFees()
    {
        // ItemA saves a card only when there is no prepayment and charges 50 % for no-shows and
        // 90000 for late cancels. ItemB requires a card, charges 30000 for no-shows and has a
        // negative late fee.
        var settings = Policies(
            new PaymentPolicy { CardOnFile = CardOnFileMode.WhenNoPrepayment, NoShowFeePercent = 50, LateCancelFeeOre = 90000 },
            new PaymentPolicy { CardOnFile = CardOnFileMode.Required, NoShowFeeOre = 30000, LateCancelFeeOre = -5 });
        // Across the items the strictest card mode wins. No items at all gives Forbidden.
        Assert.Equal(CardOnFileMode.Required, CancelFeeCalculator.CardOnFile(settings, Shop, [ItemA, ItemB]));
        Assert.Equal(CardOnFileMode.WhenNoPrepayment, CancelFeeCalculator.CardOnFile(settings, Shop, [ItemA]));
        Assert.Equal(CardOnFileMode.Forbidden, CancelFeeCalculator.CardOnFile(settings, Shop, []));
        Assert.True(CancelFeeCalculator.SavesCard(CardOnFileMode.WhenNoPrepayment, prepaying: false));
        Assert.False(CancelFeeCalculator.SavesCard(CardOnFileMode.WhenNoPrepayment, prepaying: true));
        Assert.False(CancelFeeCalculator.SavesCard(CardOnFileMode.Forbidden, prepaying: false));
        // The lines total 40000 + 5000 + 20000 = 65000. Every fee below is measured against that
        // total.
        var lines = new List<QuoteLine> { new(ItemA, "A", 40000, 25, [new QuoteOption(Guid.NewGuid(), "O", 5000, 25)]), new(ItemB, "B", 20000, 25) };
        Assert.Equal(32500, CancelFeeCalculator.Fee(settings, Shop, lines, noShow: true));   // 50 % of 65000 beats 30000
        Assert.Equal(65000, CancelFeeCalculator.Fee(settings, Shop, lines, noShow: false));  // clamped to the total
        // ItemB's negative late fee counts as no fee, so 0 is charged.
        Assert.Equal(0, CancelFeeCalculator.Fee(settings, Shop, [new QuoteLine(ItemB, "B", 20000, 25)], noShow: false));
        // Chargeable returns what is still owed after a payment: 20000 - 15000 = 5000. A negative
        // payment counts as nothing paid, and overpayment gives 0, never a negative amount.
        Assert.Equal(5000, CancelFeeCalculator.Chargeable(20000, 15000));
        Assert.Equal(20000, CancelFeeCalculator.Chargeable(20000, -1));
        Assert.Equal(0, CancelFeeCalculator.Chargeable(20000, 30000));
    }

    [Fact]
    public void AccountLoginsPasswordsAndLocks()
    {
        // Phones lose their +45 prefix and spaces, and e-mails are lower-cased. An address without
        // a dot in the domain, with two @ signs, seven digits, or more than 200 characters is
        // rejected.
        Assert.Equal(("phone", "12345678"), BookingAccountRules.NormalizeLogin(" +45 12 34 56 78 "));
        Assert.Equal(("email", "anna@salon.dk"), BookingAccountRules.NormalizeLogin("Anna@Salon.DK"));
        Assert.Null(BookingAccountRules.NormalizeLogin("anna@salon"));
        Assert.Null(BookingAccountRules.NormalizeLogin("a@b@c.dk"));
        Assert.Null(BookingAccountRules.NormalizeLogin("1234567"));
        Assert.Null(BookingAccountRules.NormalizeLogin(new string('1', 201)));
        // Masking keeps the first letter and the domain of an e-mail, and only the last two digits
        // of a phone number.
        Assert.Equal("a***@salon.dk", BookingAccountRules.Masked("email", "anna@salon.dk"));
        Assert.Equal("******78", BookingAccountRules.Masked("phone", "12345678"));

        var common = new HashSet<string> { "password" };
        // The local wrapper passes a one-entry common-password list, so each case below targets a
        // single rule.
        string? Problem(string p, string? login = null, string? name = null) => BookingAccountRules.PasswordProblem(p, login, name, common);
        Assert.Equal("Adgangskoden skal være på mindst 10 tegn.", Problem("kort"));
        Assert.Equal("Adgangskoden må højst være 128 tegn.", Problem(new string('x', 129)));
        // "Password123!" is caught by the entry "password", so the common-list check is not an
        // exact string match.
        Assert.StartsWith("Adgangskoden er for almindelig", Problem("Password123!"));
        Assert.Equal("Adgangskoden er for nem. Brug fx tre-fire tilfældige ord.", Problem("ababababab"));
        // Digits running 7890 and on to 123456 count as a sequence, because 9 wraps to 0.
        Assert.StartsWith("Adgangskoden er for nem (en række", Problem("7890123456"));
        Assert.Equal("Adgangskoden må ikke indeholde dit mobilnummer eller din e-mail.", Problem("min 12345678 kode", "12345678"));
        // The local part of an e-mail login, "anna", counts as the login even without the domain.
        Assert.Equal("Adgangskoden må ikke indeholde dit mobilnummer eller din e-mail.", Problem("anna elsker kaffe", "anna@salon.dk"));
        Assert.Equal("Adgangskoden må ikke bare være dit navn.", Problem("Hansen2024!", name: "Mette Hansen"));
        Assert.Null(Problem("hansen har en hest", name: "Mette Hansen"));

        // Four failures give no lock. Nine give 15 minutes, ten give 30, 39 give 16 hours, and any
        // higher count is capped at one day.
        Assert.Null(BookingAccountRules.LockFor(4));
        Assert.Equal(TimeSpan.FromMinutes(15), BookingAccountRules.LockFor(9));
        Assert.Equal(TimeSpan.FromMinutes(30), BookingAccountRules.LockFor(10));
        Assert.Equal(TimeSpan.FromHours(16), BookingAccountRules.LockFor(39));
        Assert.Equal(TimeSpan.FromDays(1), BookingAccountRules.LockFor(1000));
    }

    [Fact]
    public void PhoneNameAndFreeCancelRules()
    {
        // The 0045 prefix is stripped only when eight digits remain. "45 12 34 56" has eight
        // digits in total, so its 45 stays.
        Assert.Equal("12345678", OnlineBookingRules.NormalizePhone("0045 12 34 56 78"));
        Assert.Equal("45123456", OnlineBookingRules.NormalizePhone("45 12 34 56"));
        // A foreign number with a plus prefix counts as a mobile. Nine bare digits, or any letter,
        // do not.
        Assert.True(OnlineBookingRules.IsValidMobile("+46 70 123 45 67"));
        Assert.False(OnlineBookingRules.IsValidMobile("70 123 45 67 8"));
        Assert.False(OnlineBookingRules.IsValidMobile("1234 5678 x"));
        // Names are lower-cased, hyphens become spaces and spaces collapse. Æ, ø and å are kept,
        // but é becomes e.
        Assert.Equal("anne marie søndergård", OnlineBookingRules.NormalizeName("  Anne-Marie  SØNDERGÅRD "));
        Assert.Equal("rene", OnlineBookingRules.NormalizeName("René"));
        Assert.True(OnlineBookingRules.SameCustomer("+45 12345678", "René Hansen", "12 34 56 78", "rene hansen"));
        // Identical inputs still do not match when the phone number is invalid, so SameCustomer
        // cannot match two customers on a bad number.
        Assert.False(OnlineBookingRules.SameCustomer("1234567", "Ib", "1234567", "Ib"));
        var start = new DateTime(2026, 1, 5, 10, 0, 0, DateTimeKind.Utc);
        // A cancellation exactly 24 hours before start is inside the free window, and 23 hours is
        // not. A negative number of hours gives a free-until time equal to the start.
        Assert.True(OnlineBookingRules.InFreeWindow(start, start.AddHours(-24), 24));
        Assert.False(OnlineBookingRules.InFreeWindow(start, start.AddHours(-23), 24));
        Assert.Equal(start, OnlineBookingRules.FreeUntilUtc(start, -3));
        // 09:45 lies on a 15-minute grid and 09:50 does not.
        Assert.True(OnlineBookingRules.OnGrid(new DateTime(2026, 1, 5, 9, 45, 0, DateTimeKind.Utc), 15));
        Assert.False(OnlineBookingRules.OnGrid(new DateTime(2026, 1, 5, 9, 50, 0, DateTimeKind.Utc), 15));
    }

    [Fact]
    public void ManageTokenNeverMatchesWithoutStoredHashOrToken()
    {
        // Tokens are 20 characters from the base32 alphabet. Matches is false if either side is
        // null or empty, or if the tokens differ.
        var token = ManageTokens.Generate();
        Assert.Matches("^[A-Z2-7]{20}$", token);
        Assert.False(ManageTokens.Matches(null, token));
        Assert.False(ManageTokens.Matches("", token));
        Assert.False(ManageTokens.Matches(ManageTokens.Hash(token), ""));
        Assert.False(ManageTokens.Matches(ManageTokens.Hash(token), null));
        Assert.False(ManageTokens.Matches(ManageTokens.Hash(token), ManageTokens.Generate()));
    }

    [Fact]
    public void RecurrenceKeepsLocalClockAcrossDaylightSaving()
    {
        var first = new DateTime(2026, 3, 17, 9, 0, 0, DateTimeKind.Utc); // Tuesday 10:00 CET
        // The rule reads as every two weeks, twice. The two occurrences after the first stay at
        // 10:00 local time: 08:00 UTC once summer time starts on 31 March.
        Assert.Equal([new DateTime(2026, 3, 31, 8, 0, 0), new DateTime(2026, 4, 14, 8, 0, 0)], Recurrence.Occurrences(first, new RecurrenceRule(2, 2, null)));
        // Weekly until 31 March gives 24 and 31 March, two dates, so the end date is inclusive. An
        // end date years later is capped at 52 occurrences, and an interval of 0 gives none.
        Assert.Equal(2, Recurrence.Occurrences(first, new RecurrenceRule(1, null, new DateOnly(2026, 3, 31))).Count);
        Assert.Equal(52, Recurrence.Occurrences(first, new RecurrenceRule(1, null, new DateOnly(2030, 1, 1))).Count);
        Assert.Empty(Recurrence.Occurrences(first, new RecurrenceRule(0, 3, null)));
        // The interval must be 1–26 weeks, and the rule needs either a count or an end date. The
        // count must be 1–52, and an end date on the day of the first occurrence is rejected.
        Assert.Equal(["Gentag hver 1–26. uge.", "Vælg et antal gange eller en slutdato."], new RecurrenceRule(27, null, null).Validate(new DateOnly(2026, 3, 17)));
        Assert.Equal(["Vælg 1–52 gange.", "Slutdatoen skal ligge efter den første tid."], new RecurrenceRule(1, 53, new DateOnly(2026, 3, 17)).Validate(new DateOnly(2026, 3, 17)));

        // Tuesday 10:00 moved to Thursday 14:00: a later Tuesday 10:00 (now summer time) follows.
        var moved = Recurrence.Shift(new DateTime(2026, 3, 31, 8, 0, 0, DateTimeKind.Utc), first, new DateTime(2026, 3, 19, 13, 0, 0, DateTimeKind.Utc), BookingTime.Zone);
        // The anchor moved from Tue 10:00 CET to Thu 14:00 CET, two days and four hours later by
        // the local clock. So 31 March 10:00 CEST becomes 2 April 14:00 CEST, which is 12:00 UTC.
        // The move follows local time, not a fixed offset in UTC.
        Assert.Equal(new DateTime(2026, 4, 2, 12, 0, 0), moved);

        // The series is deliberately unsorted. Start maps a, b and c to the first date plus 0, 1
        // and 2 days, and series[2] is "b".
        var series = new[] { "c", "a", "b" };
        DateTime Start(string s) => first.AddDays(s[0] - 'a');
        // Results are ordered by start. ThisAndFuture keeps b and later, All keeps every item, and
        // This keeps only b.
        Assert.Equal(["b", "c"], Recurrence.InScope(series, series[2], Start, SeriesScope.ThisAndFuture));
        Assert.Equal(["a", "b", "c"], Recurrence.InScope(series, series[2], Start, SeriesScope.All));
        Assert.Equal(["b"], Recurrence.InScope(series, series[2], Start, SeriesScope.This));
    }

    [Fact]
    public void RebookPrompt()
    {
        // The smallest positive interval wins, and null, zero and negative values are ignored.
        // With no positive value the result is null.
        Assert.Equal(4, Rebook.RecommendedWeeks([8, null, 4, 0, -2]));
        Assert.Null(Rebook.RecommendedWeeks([null, 0]));
        var today = new DateOnly(2026, 6, 1);
        // Searching starts on the last visit plus the recommended weeks: 1 June + 4 weeks = 29
        // June. A date in the past, or no recommendation at all, falls back to today.
        Assert.Equal(new DateOnly(2026, 6, 29), Rebook.SearchFrom(today, 4, today));
        Assert.Equal(today, Rebook.SearchFrom(new DateOnly(2026, 1, 1), 4, today));
        Assert.Equal(today, Rebook.SearchFrom(new DateOnly(2026, 7, 1), null, today));
    }

    [Fact]
    public void WaitlistMatchingAndMessages()
    {
        // The afternoon is 720–1020 minutes after midnight. An unknown day-part gives no bounds.
        Assert.Equal((12 * 60, 17 * 60), WaitlistRules.DayPart("afternoon"));
        Assert.Equal((null, null), WaitlistRules.DayPart("night"));
        var from = new DateOnly(2026, 1, 5);
        // The window's start time is inclusive and its end is exclusive, so 17:00 no longer fits.
        // A date after the end date fails even with open times.
        Assert.True(WaitlistRules.Fits(new DateTime(2026, 1, 5, 12, 0, 0), from, from.AddDays(2), 12 * 60, 17 * 60));
        Assert.False(WaitlistRules.Fits(new DateTime(2026, 1, 5, 17, 0, 0), from, from.AddDays(2), 12 * 60, 17 * 60));
        Assert.False(WaitlistRules.Fits(new DateTime(2026, 1, 8, 13, 0, 0), from, from.AddDays(2), null, null));
        // A 90-day range with times 0–1440 is accepted. Errors are listed in the order end before
        // start, period over, bad time; then too many days, and equal start and end times.
        Assert.Empty(WaitlistRules.Validate(from, from.AddDays(90), 0, 1440, from));
        Assert.Equal(["Slutdatoen skal ligge efter startdatoen.", "Perioden er allerede slut.", "Ugyldigt tidsrum."], WaitlistRules.Validate(from, from.AddDays(-1), -1, null, from));
        Assert.Equal(["Vælg højst 90 dage.", "Tidsrummet skal slutte efter det starter."], WaitlistRules.Validate(from, from.AddDays(91), 600, 600, from));
        var now = new DateTime(2026, 1, 5, 12, 0, 0, DateTimeKind.Utc);
        Assert.True(WaitlistRules.CanNotify(now.AddHours(-4), 4, now));
        Assert.False(WaitlistRules.CanNotify(now.AddHours(-3), 1, now));
        // With no first timestamp, CanNotify refuses whatever the number.
        Assert.False(WaitlistRules.CanNotify(null, 5, now));
        // Expiry follows the local date in the booking zone: 23:30 UTC is already 6 January in
        // Copenhagen, while 22:30 UTC is still the 5th.
        Assert.True(WaitlistRules.IsExpired(from, new DateTime(2026, 1, 5, 23, 30, 0, DateTimeKind.Utc)));
        Assert.False(WaitlistRules.IsExpired(from, new DateTime(2026, 1, 5, 22, 30, 0, DateTimeKind.Utc)));
        Assert.Equal("Slettet", WaitlistRules.Label(WaitlistStatus.Cancelled));
        // The 12:00 UTC time appears as kl. 13.00 local time, and the blank fourth argument adds
        // nothing to the text.
        Assert.Equal("Salon: En tid er blevet ledig mandag 5. januar kl. 13.00 (Klip). Tiden holdes ikke – først til mølle. Ring 12345678 for at booke. Du får beskeden, fordi du står på ventelisten.",
            WaitlistRules.SmsText("Salon", now, "Klip", " ", "12345678"));
    }

    [Fact]
    public void PatchTestValidityAndWarnings()
    {
        // A validity of 0 days falls back to 182, and 721 hours falls back to 48. A minimum of 0
        // hours and a validity of 3650 days are kept.
        Assert.Equal((182, 48, 0, 3650), (PatchTestRule.ValidDays(0), PatchTestRule.MinHours(721), PatchTestRule.MinHours(0), PatchTestRule.ValidDays(3650)));
        var start = new DateTime(2026, 6, 10, 8, 0, 0, DateTimeKind.Utc);
        // Both bounds are inclusive: exactly 48 hours and exactly 182 days before the start still
        // count.
        Assert.True(PatchTestRule.IsValidFor(start.AddHours(-48), start, 182, 48));
        Assert.False(PatchTestRule.IsValidFor(start.AddHours(-47), start, 182, 48));
        Assert.True(PatchTestRule.IsValidFor(start.AddDays(-182), start, 182, 48));
        Assert.False(PatchTestRule.IsValidFor(start.AddDays(-183), start, 182, 48));
        // The newest qualifying test is chosen. The one from an hour before the start is too
        // recent, so the one from 3 days before wins over the one from 100 days before.
        Assert.Equal(start.AddDays(-3), PatchTestRule.ValidTest([start.AddDays(-100), start.AddDays(-3), start.AddHours(-1)], start, 182, 48));
        Assert.Null(PatchTestRule.Warning("Farve", [start.AddDays(-3)], start, 182, 48));
        Assert.Equal("Farve kræver en allergitest. Kunden har ingen registreret.", PatchTestRule.Warning("Farve", [], start, 182, 48));
        // The message names the latest test, one hour before the start: 09.00 local time in
        // summer.
        Assert.Equal("Farve kræver en allergitest mindst 48 timer før. Den seneste er fra onsdag 10. juni kl. 09.00.",
            PatchTestRule.Warning("Farve", [start.AddDays(-300), start.AddHours(-1)], start, 182, 48));
        // 9 December 2025 is 183 days before 10 June, one day too old. Its 09:00 UTC is shown as
        // 10.00 in winter time.
        Assert.Equal("Farve kræver en allergitest, der højst er 182 dage gammel. Den seneste er fra tirsdag 9. december kl. 10.00.",
            PatchTestRule.Warning("Farve", [new DateTime(2025, 12, 9, 9, 0, 0, DateTimeKind.Utc)], start, 182, 48));
    }

    /// <summary>
    /// The bad entries are deliberate: an empty key, a key with a space and !, a key that becomes a
    /// duplicate, messy checklist options, and options on a date field.
    /// </summary>
    static List<FormField> Fields() =>
    [
        new() { Key = "", Type = FormFieldTypes.YesNo, Label = "Allergi", Required = true },
        new() { Key = "a b!", Type = FormFieldTypes.Checklist, Label = "Hår", Options = [" tyndt ", "tykt;krøllet", "", "tyndt"] },
        new() { Key = "ab", Type = FormFieldTypes.Date, Label = "Dato", Options = ["x"] },
        new() { Key = "navn", Type = FormFieldTypes.Text, Label = "Navn", Required = true },
    ];

    [Fact]
    public void ConsultationFormValidateRewritesKeysAndOptions()
    {
        var fields = Fields();
        // Validate rewrites the fields in place. An empty key becomes f1, "a b!" is reduced to
        // "ab", and the third field's "ab" would then be a duplicate, so it becomes f3.
        Assert.Empty(ConsultationFormRules.Validate("Farve", fields, "Jeg samtykker", 12));
        Assert.Equal(["f1", "ab", "f3", "navn"], fields.Select(f => f.Key));
        // Options are trimmed, ";" becomes ",", and empty and repeated options are dropped. The
        // date field loses its options entirely.
        Assert.Equal(["tyndt", "tykt,krøllet"], fields[1].Options);
        Assert.Empty(fields[2].Options);
        // The type is matched case-sensitively, so "Text" is unknown. Form-level errors come
        // first, then numbered per-question errors counting from 1.
        var bad = new List<FormField> { new() { Type = "Text", Label = " " }, new() { Type = FormFieldTypes.Checklist, Label = "x", Help = new string('h', 401) } };
        Assert.Equal(["Skriv en titel.", "Skriv samtykketeksten, kunden skriver under på.", "Gyldighed: 0–120 måneder.", "Spørgsmål 1: ukendt type.", "Spørgsmål 1: skriv spørgsmålet.",
                      "Spørgsmål 2: hjælpeteksten må højst være 400 tegn.", "Spørgsmål 2: tilføj valgmuligheder."],
            ConsultationFormRules.Validate(" ", bad, "", 121));
    }

    [Fact]
    public void ConsultationFormCleanNormalisesAnswers()
    {
        var fields = Fields();
        // This call must happen first so that the answer keys f1, ab and f3 exist on the fields.
        ConsultationFormRules.Validate("Farve", fields, "Jeg samtykker", 12);
        // Answers are keyed by the rewritten keys. Keys that match no field, such as "x", are
        // dropped.
        var (answers, errors) = ConsultationFormRules.Clean(fields, new Dictionary<string, string>
            { ["f1"] = " YES ", ["ab"] = "tykt,krøllet; andet; tyndt", ["f3"] = "05-03-2026", ["navn"] = "", ["x"] = "y" });
        // " YES " becomes "ja". Checklist picks are kept only if they are options, are put in
        // option order and are joined by "; ", so "andet" is lost. The date is turned into ISO
        // form.
        Assert.Equal(new Dictionary<string, string> { ["f1"] = "ja", ["ab"] = "tyndt; tykt,krøllet", ["f3"] = "2026-03-05" }, answers);
        Assert.Equal(["Udfyld: Navn"], errors);
        var (bad, badErrors) = ConsultationFormRules.Clean(fields, new Dictionary<string, string> { ["f1"] = "måske", ["f3"] = "2026-02-30", ["navn"] = new string('n', 2001) });
        Assert.Equal(["Udfyld: Allergi", "Dato: skriv en dato (dd-mm-åååå).", "Navn: højst 2000 tegn."], badErrors);
        Assert.Equal(2000, bad["navn"].Length);
        // Show turns stored values back into display form, and an empty value shows as a dash.
        Assert.Equal(("Ja", "05-03-2026", "–", "fri"), (ConsultationFormRules.Show(fields[0], "ja"), ConsultationFormRules.Show(fields[2], "2026-03-05"), ConsultationFormRules.Show(fields[3], ""), ConsultationFormRules.Show(fields[3], "fri")));
    }

    [Fact]
    public void ConsultationFormContentIsCanonical()
    {
        // The answer keys are given out of order so the test can check that ToJson sorts them.
        var content = new ConsultationFormContent { Title = "Farve æøå", Answers = new() { ["b"] = "2", ["a"] = "1" }, Signature = [[1, 2]] };
        var json = content.ToJson();
        // Keys are sorted and letters such as æøå are written without escaping. A round trip gives
        // the same text, so the hash stays stable.
        Assert.Contains("\"answers\":{\"a\":\"1\",\"b\":\"2\"}", json);
        Assert.Contains("Farve æøå", json);
        var back = ConsultationFormContent.FromJson(json)!;
        Assert.Equal(json, back.ToJson());
        Assert.Equal(ConsultationFormContent.Hash(json), ConsultationFormContent.Hash(back.ToJson()));
        // The digest for empty input is pinned, so any change to the hash algorithm or its
        // encoding fails here.
        Assert.Equal("e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855", ConsultationFormContent.Hash(""));
        Assert.Null(ConsultationFormContent.FromJson("{bad"));
        // Labels for unknown values return the value itself. IsKnown is false for null.
        Assert.Equal(("Ja/nej", "Text", "På kassen", "web"), (FormFieldTypes.Label("yesno"), FormFieldTypes.Label("Text"), FormChannels.Label(FormChannels.Till), FormChannels.Label("web")));
        Assert.False(FormFieldTypes.IsKnown(null));
    }

    [Fact]
    public void SignatureStrokesValidateDrawAndParse()
    {
        Assert.Equal("Underskriften mangler.", SignatureStrokes.Validate([]));
        // A stroke needs an even number of values, and a coordinate of 401 is out of range. A
        // drawing spanning only 10 by 9 counts as no signature, and 81 strokes are too many.
        Assert.Equal("Underskriften kan ikke læses.", SignatureStrokes.Validate([[1, 2, 3]]));
        Assert.Equal("Underskriften kan ikke læses.", SignatureStrokes.Validate([[0, 401]]));
        Assert.Equal("Underskriften mangler – skriv under i feltet.", SignatureStrokes.Validate([[0, 0, 10, 9]]));
        Assert.Equal("Underskriften har for mange streger.", SignatureStrokes.Validate(Enumerable.Repeat(new List<int> { 0, 0 }, 81).ToList()));
        List<List<int>> sig = [[0, 0, 20, 20], [5, 5]];
        Assert.Null(SignatureStrokes.Validate(sig));
        // Each stroke starts with M and continues with L. A single point becomes a one-unit "l1 0"
        // line so it still shows.
        Assert.Equal("M0 0 L20 20 M5 5 l1 0", SignatureStrokes.PathData(sig));
        Assert.Contains("<path d=\"M0 0 L20 20 M5 5 l1 0\"", SignatureStrokes.Svg(sig));
        Assert.Equal(sig, SignatureStrokes.Parse("[[0,0,20,20],[5,5]]"));
        // Parse only accepts a JSON array of strokes. An object or a blank string gives null.
        Assert.Null(SignatureStrokes.Parse("{\"x\":1}"));
        Assert.Null(SignatureStrokes.Parse(" "));
    }

    [Fact]
    public void PhotoConsentPhases()
    {
        // An unknown phase is labelled "Foto". Normalize is case-sensitive, so "Foer" gives null.
        Assert.Equal(("Før", "Efter", "Foto"), (PhotoConsent.Label("foer"), PhotoConsent.Label(PhotoConsent.After), PhotoConsent.Label("x")));
        Assert.Equal("efter", PhotoConsent.Normalize("efter"));
        Assert.Null(PhotoConsent.Normalize("Foer"));
    }
}
