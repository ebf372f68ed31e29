/*
 * Each test feeds small literal inputs to one domain call and asserts the exact string, tuple,
 * list or enum value returned, which pins formatting, defaults and fallbacks down to the
 * character. The tests share nothing except the private Wire record, which puts an enum under a
 * JSON property, so they can run in any order.
 */
using System.Text.Json;
using Pos.Domain.Accounting;
using Pos.Domain.Booking;
using Pos.Domain.Branches;
using Pos.Domain.Entities;
using Pos.Domain.Enums;
using Pos.Domain.GiftCards;
using Pos.Domain.Printing;
using Pos.Domain.Security;
using Pos.Domain.Signing;
using Pos.Domain.Ui;

namespace Pos.Domain.Tests;

/// <summary>Money, card brands, print modes, discount categories, features, branch profiles, shop hours, order status tokens and printer connections, each through the call that uses it.</summary>
public class BuildTests
{
    [Fact]
    public void GiftCardAmountMessagesFormatDanishKroner()
    {
        // The minimum 245.5 is shown as 245,50 and the cap as 50.000, so both messages use a comma
        // for decimals and a dot for thousands.
        var type = new GiftCardType { Name = "Gavekort", MinAmount = 245.5m };
        Assert.Equal("Gavekortet skal være på mindst 245,50 kr.", type.AmountProblem(100));
        Assert.Equal("Gavekortet må højst være på 50.000 kr.", type.AmountProblem(5_000_001));
        Assert.Equal("Gavekort 200 kr", GiftCardTypes.ItemName(type, 200m));
    }

    [Fact]
    public void SigningPayloadWritesInvariantAmounts()
    {
        // Traced in order: the null first argument becomes 0, Sale becomes 0, the date is
        // yyyy-MM-dd and the time is zero-padded. The integers 12550 and -1999 become 125.50 and
        // -19.99, written with a point.
        var input = new SigningInput(null, 7, "T1", TransType.Sale, new DateOnly(2026, 3, 5),
            new TimeOnly(9, 4, 3), "E1", 12550, -1999, "K1", "12345678");
        Assert.Equal("0;7;T1;0;2026-03-05;09:04:03;E1;125.50;-19.99;K1;12345678", input.Build());
    }

    [Fact]
    public void CardRoutingNormalisesBrandSpelling()
    {
        // The account numbers differ so the tuple shows which one was chosen. Brands match
        // regardless of case and padding, the short form amex is recognised, and null falls to the
        // other-cards account.
        var map = new AccountingMapping { CardAccount = 1, DankortAccount = 2, AmexAccount = 3, OtherCardAccount = 4 };
        Assert.Equal((2, "Dankort", "Dankort"), CardAccountRouting.Card(map, "DANKORT"));
        Assert.Equal((3, "American Express", "American Express"), CardAccountRouting.Card(map, " amex "));
        Assert.Equal((4, "Andre kort", "Andre kort"), CardAccountRouting.Card(map, null));
    }

    [Fact]
    public void ReceiptPrintSettingKeepsKnownModeOnly()
    {
        // Reading replaces an unknown mode with always, while IsValidJson rejects the same text.
        Assert.Equal("ask", ReceiptPrintSettings.FromJsonOrDefault("{\"mode\":\"ask\"}").Mode);
        Assert.Equal("always", ReceiptPrintSettings.FromJsonOrDefault("{\"mode\":\"sometimes\"}").Mode);
        Assert.False(ReceiptPrintSettings.IsValidJson("{\"mode\":\"sometimes\"}"));
    }

    [Fact]
    public void PresetDiscountOverCategoryLimitIsRefused()
    {
        // 15 exceeds the legacy 10 % limit and returns the refusal, while exactly 10 returns null,
        // so the limit is inclusive.
        var limits = DiscountLimits.FromLegacy(10m);
        Assert.Equal("Rabat over 10 %", limits.Check("preset", "rabat", null, 15m, 0));
        Assert.Null(limits.Check("preset", "rabat", null, 10m, 0));
    }

    [Fact]
    public void EffectiveFeaturesWithBookingOffDropAppointments()
    {
        // With booking off, appointments is dropped even though the overrides switch it on. With
        // booking on it comes last in the ordered list.
        var overrides = new FeatureOverrides { On = ["appointments", "tags"] };
        Assert.Equal(["tags", "quickKeys", "anonymousSale"],
            FeatureOverrides.Effective(BranchTypes.Frisor, overrides, booking: false));
        Assert.Equal(["tags", "quickKeys", "anonymousSale", "appointments"],
            FeatureOverrides.Effective(BranchTypes.Frisor, overrides, booking: true));
    }

    [Fact]
    public void BranchTypeGetGivesProfileOrRenseri()
    {
        var cafe = BranchTypes.Get("cafe");
        Assert.Equal(("cafe", "Café/Restaurant", "Udlevering"), (cafe.Key, cafe.Label, cafe.Translations["pickup"]));
        Assert.Equal(["Kaffe og te", "Sodavand og juice"], cafe.Catalog[0].Groups);
        // An unknown key falls back to the renseri profile instead of failing.
        Assert.Equal("renseri", BranchTypes.Get("ukendt").Key);
    }

    [Fact]
    public void SlotSearchFollowsShopHoursAndSkipsClosedDay()
    {
        var staff = Guid.NewGuid();
        var item = Guid.NewGuid();
        var plan = SegmentPlanner.Plan(new ServiceSpec(item, [new SegmentSpec(SegmentKind.Active, 60)]));
        // Every day except day 3 is open from minute 600 to 720, which is 10:00 to 12:00 local.
        // Staff work minute 0 to 1440 daily, so shop hours alone limit the slots.
        var week = Enumerable.Range(1, 7).Where(d => d != 3).Select(d => (d, 10 * 60, 12 * 60)).ToList();
        var input = new AvailabilityInput
        {
            TimeZone = BookingTime.Zone,
            Hours = new ShopHours(week),
            NowUtc = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            StepMin = 60,
            Staff = [new StaffAvailability { StaffId = staff, Working = Enumerable.Range(1, 7).Select(d => new WorkBlock(d, 0, 1440)).ToList() }],
            Services = [new ServiceRequest(item)],
            PlanFor = (_, _) => plan,
        };
        // Tuesday 6 to Thursday 8 January 2026; Wednesday is closed. Copenhagen is UTC+1 in winter.
        var slots = AvailabilityEngine.FindSlots(input, new DateOnly(2026, 1, 6), new DateOnly(2026, 1, 8));
        // A 60 minute service on a 60 minute step fits at 10:00 and 11:00 local, which are 09:00
        // and 10:00 UTC. DateTime equality compares ticks only, so the expected values need no UTC
        // kind.
        Assert.Equal(
            [new DateTime(2026, 1, 6, 9, 0, 0), new DateTime(2026, 1, 6, 10, 0, 0), new DateTime(2026, 1, 8, 9, 0, 0), new DateTime(2026, 1, 8, 10, 0, 0)],
            slots.Select(s => s.StartUtc));
        Assert.Equal(staff, slots[0].Services[0].StaffId);
    }

    [Fact]
    public void ManageTokenRoundTripAndRejection()
    {
        var token = ManageTokens.Generate();
        var hash = ManageTokens.Hash(token);
        Assert.True(ManageTokens.Matches(hash, token));
        // Spaces, lower case and an inserted hyphen still match, so Matches normalises these
        // differences before comparing against the hash.
        Assert.True(ManageTokens.Matches(hash, " " + token.ToLowerInvariant().Insert(4, "-") + " "));
        // The ternary picks B when the last character is A, so the altered token always differs in
        // its final character.
        Assert.False(ManageTokens.Matches(hash, token[..^1] + (token[^1] == 'A' ? 'B' : 'A')));
        Assert.False(ManageTokens.Matches(hash, token[..^1] + "1"));
    }

    private sealed record Wire(PrinterConnectionType Type);

    [Fact]
    public void PrinterConnectionTypeJsonRoundTrip()
    {
        // Serial is written by name and UsbDirect as the number 3, and reading accepts both the
        // number and a lower-case name.
        Assert.Equal("{\"Type\":\"Serial\"}", JsonSerializer.Serialize(new Wire(PrinterConnectionType.Serial)));
        Assert.Equal("{\"Type\":3}", JsonSerializer.Serialize(new Wire(PrinterConnectionType.UsbDirect)));
        Assert.Equal(PrinterConnectionType.UsbDirect, JsonSerializer.Deserialize<Wire>("{\"Type\":3}")!.Type);
        Assert.Equal(PrinterConnectionType.Network, JsonSerializer.Deserialize<Wire>("{\"Type\":\"network\"}")!.Type);
    }
}
