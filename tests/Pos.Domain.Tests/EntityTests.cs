/*
 * Builds entities in memory with object initialisers and checks their computed members, along with
 * the small static helpers used around them: expiry, status, payment readiness, sums, soft delete,
 * normalisers, option resolution, JSON lists, numbering and labels. Boundaries are probed one tick
 * either side of a fixed UTC instant. No test shares mutable state, so test order does not matter.
 */
using Pos.Domain.Entities;
using Pos.Domain.Enums;

namespace Pos.Domain.Tests;

/// <summary>The entities and entity helpers that compute something.</summary>
public class EntityTests
{
    static readonly DateTime Now = new(2026, 1, 5, 12, 0, 0, DateTimeKind.Utc);

    [Fact]
    public void AccessRoleLimitsAndPermissions()
    {
        var role = new AccessRole { Permissions = ["pos.sale"], MaxDiscountPercent = 15m };
        Assert.True(role.Has("pos.sale"));
        // Permission names are compared case-sensitively, while an admin role has any permission.
        Assert.False(role.Has("POS.SALE"));
        Assert.True(new AccessRole { IsAdmin = true }.Has("anything"));
        // Without limits JSON, MaxDiscountPercent becomes the manual limit. Once JSON is set it
        // takes over, giving 5 and leaving the sale limit null.
        Assert.Equal(15m, role.Limits().ManualPercent);
        role.DiscountLimitsJson = "{\"manualPercent\":5}";
        Assert.Equal((5m, (decimal?)null), (role.Limits().ManualPercent!.Value, role.Limits().SalePercent));
    }

    [Fact]
    public void TicketsTokensAndReservationsExpire()
    {
        var ticket = new BackofficeLoginTicket { ExpiresAt = Now };
        // ExpiresAt is exclusive: one tick earlier the ticket is usable, at the exact instant it
        // is not.
        Assert.True(ticket.IsUsable(Now.AddTicks(-1)));
        Assert.False(ticket.IsUsable(Now));
        // A used token is unusable even before it expires.
        Assert.False(new ImpersonationToken { ExpiresAt = Now.AddHours(1), UsedAt = Now }.IsUsable(Now));
        Assert.True(new RegistrationCode { ExpiresAt = Now.AddHours(1) }.IsUsable(Now));
        var clip = new ClipCardReservation { ExpiresAt = Now.AddMinutes(5) };
        Assert.True(clip.IsActive(Now));
        // Reservations stop being active at ExpiresAt. A clip reservation also ends on release and
        // a gift reservation on confirmation.
        Assert.False(clip.IsActive(Now.AddMinutes(5)));
        clip.ReleasedAt = Now;
        Assert.False(clip.IsActive(Now));
        var gift = new GiftCardReservation { ExpiresAt = Now.AddMinutes(5) };
        Assert.True(gift.IsActive(Now));
        gift.ConfirmedAt = Now;
        Assert.False(gift.IsActive(Now));
    }

    [Fact]
    public void CompanyStateAndTenantProjection()
    {
        Assert.True(new Company { Status = CompanyStatus.Trial }.IsOperational);
        Assert.False(new Company { Status = CompanyStatus.Suspended }.IsOperational);
        var trial = new Company { Status = CompanyStatus.Trial, TrialEndsAt = Now };
        // The trial counts as expired only after TrialEndsAt, not at it. With no end date, or in
        // Active status, it does not report expired.
        Assert.False(trial.IsTrialExpired(Now));
        Assert.True(trial.IsTrialExpired(Now.AddTicks(1)));
        Assert.False(new Company { Status = CompanyStatus.Trial }.IsTrialExpired(Now));
        Assert.False(new Company { Status = CompanyStatus.Active, TrialEndsAt = Now }.IsTrialExpired(Now.AddDays(1)));
        var id = Guid.NewGuid();
        var company = new TenantInfo { CompanyId = id, Name = "Rens", Cvr = "12345678", City = "Aarhus", BranchType = "renseri", BookingPilot = true, DbName = "t1", NextOrderNo = 42 }.ToCompany();
        Assert.Equal((id, "Rens", "12345678", "Aarhus", "renseri", true, "t1", 42L), (company.Id, company.Name, company.Cvr, company.City, company.BranchType, company.BookingPilot, company.DbName, company.NextOrderNo));
    }

    [Fact]
    public void PaymentEntities()
    {
        var card = new StoredPaymentMethod { Status = StoredPaymentMethodStatus.Active, ProviderToken = "pm_1" };
        Assert.True(card.IsActive);
        card.RevokedAt = Now;
        Assert.False(card.IsActive);
        // An active method also needs no revocation and a non-empty provider token.
        Assert.False(new StoredPaymentMethod { Status = StoredPaymentMethodStatus.Active, ProviderToken = "" }.IsActive);
        // Remaining is amount minus refunded, 5000 − 2000 = 3000, floored at 0 when refunds exceed
        // the amount.
        Assert.Equal((3000L, 0L), (new OnlinePayment { AmountOre = 5000, RefundedOre = 2000 }.RemainingOre, new OnlinePayment { AmountOre = 5000, RefundedOre = 6000 }.RemainingOre));
        // Both the no-show fee and the cancel fee count as cancel fees, while a deposit does not.
        Assert.True(new OnlinePayment { Mode = Booking.OnlinePaymentMode.NoShowFee }.IsCancelFee);
        Assert.True(new OnlinePayment { Mode = Booking.OnlinePaymentMode.CancelFee }.IsCancelFee);
        Assert.False(new OnlinePayment { Mode = Booking.OnlinePaymentMode.Deposit }.IsCancelFee);
        Assert.True(new StripePlatformSettings { SecretKeyEncrypted = "x" }.IsConfigured);
        Assert.False(new StripePlatformSettings { SecretKeyEncrypted = " " }.IsConfigured);
        // Taking payments needs charges enabled plus at least one enabled method. Either one alone
        // is not enough.
        Assert.True(new CompanyPaymentAccount { ChargesEnabled = true, MobilePayActive = true }.CanTakePayments);
        Assert.False(new CompanyPaymentAccount { ChargesEnabled = false, CardActive = true }.CanTakePayments);
        Assert.False(new CompanyPaymentAccount { ChargesEnabled = true }.CanTakePayments);
    }

    [Fact]
    public void ReceiptSums()
    {
        var t = new CashTransaction { AmountInOre = 9975, TransDateTime = new DateTime(2026, 1, 5, 23, 59, 58) };
        Assert.Equal(0, t.RoundingOre);
        t.Tips.AddRange([new TransactionTip { AmountOre = 500 }, new TransactionTip { AmountOre = 250 }]);
        t.Payments.AddRange([new TransactionPayment { AmountOre = 10000 }, new TransactionPayment { AmountOre = 750 }]);
        // Rounding is payments minus amount minus tips: 10000 + 750 − 9975 − 750 = 25. With no
        // payments recorded it was 0.
        Assert.Equal((750L, 25L), (t.TipsOre, t.RoundingOre));
        Assert.Equal((new DateOnly(2026, 1, 5), new TimeOnly(23, 59, 58)), (t.TransDate, t.TransTime));
        var line = new OrderLine { UnitPriceOre = 12500, Qty = 3, DiscountOre = 5000 };
        // The line total is unit price times quantity, 12500 × 3 = 37500, and net subtracts the
        // 5000 discount. A negative quantity gives a negative total.
        Assert.Equal((37500L, 32500L), (line.LineTotalOre, line.LineNetOre));
        Assert.Equal(-12500, new OrderLine { UnitPriceOre = 12500, Qty = -1 }.LineTotalOre);
    }

    [Fact]
    public void CatalogueRules()
    {
        var item = new Item();
        var batch = Guid.NewGuid();
        item.MarkDeleted(Now, "anna", batch);
        Assert.Equal((true, (DateTime?)Now, "anna", (Guid?)batch), (item.IsDeleted, item.DeletedAt, item.DeletedBy, item.DeleteBatchId));
        item.MarkRestored();
        // MarkRestored clears all four fields that MarkDeleted set.
        Assert.Equal((false, (DateTime?)null, (string?)null, (Guid?)null), (item.IsDeleted, item.DeletedAt, item.DeletedBy, item.DeleteBatchId));

        var group = new Group { IsActive = false };
        var first = group.DeactivatedAt;
        group.IsActive = false;
        // Setting IsActive to false again keeps the first deactivation time, and reactivating
        // clears it.
        Assert.Equal(first, group.DeactivatedAt);
        group.IsActive = true;
        Assert.Null(group.DeactivatedAt);

        var shop = Guid.NewGuid();
        Assert.True(new Item().AppliesToShop(shop));
        // Items apply to every shop by default. Once AppliesToAllShops is off, only the listed
        // shops match.
        Assert.False(new Item { AppliesToAllShops = false }.AppliesToShop(shop));
        Assert.True(new Item { AppliesToAllShops = false, ShopIds = [shop] }.AppliesToShop(shop));

        Assert.Equal(("1010", (string?)null), (AccountNumbers.Normalize(" 1010 "), AccountNumbers.Normalize(" ")));
        // Normalize trims, turns blank into null and throws on a non-digit. IsValid also rejects
        // digits from another script and more than 20 characters.
        Assert.Equal("Bogføringskontoen må kun indeholde cifre (højst 20).", Assert.Throws<ArgumentException>(() => AccountNumbers.Normalize("10-10")).Message);
        Assert.False(AccountNumbers.IsValid("١٢٣"));
        Assert.False(AccountNumbers.IsValid(new string('1', 21)));
        // Barcodes keep letters, digits and - . _ / + after trimming, and reject letters such as
        // æ. Same compares case-insensitively but treats two nulls as different.
        Assert.Equal("ABC-1.2_3/4+5", Barcodes.Normalize(" ABC-1.2_3/4+5 "));
        Assert.False(Barcodes.IsValid("æble"));
        Assert.True(Barcodes.Same(" abc ", "ABC"));
        Assert.False(Barcodes.Same(null, null));

        var rules = new PrintRules { PrintReceipt = false, PrintTag = true, TagsPerPiece = 3 };
        // Validate forces PrintReceipt on, even though it was set to false.
        rules.Validate();
        Assert.True(rules.PrintReceipt);
        // Tags are pieces times TagsPerPiece when PrintTag is on, 4 × 3 = 12, and 0 when it is
        // off. Negative pieces and more than 10 per piece throw.
        Assert.Equal((12, 0), (TagCalculator.TagsFor(rules, 4), TagCalculator.TagsFor(new PrintRules { TagsPerPiece = 3 }, 4)));
        Assert.Throws<ArgumentOutOfRangeException>(() => TagCalculator.TagsFor(rules, -1));
        Assert.Throws<ArgumentOutOfRangeException>(() => new PrintRules { TagsPerPiece = 11 }.Validate());
        // Danish collation puts Å after Ø and ignores case.
        Assert.True(CatalogSorting.Danish.Compare("Ål", "Øl") > 0);
        Assert.Equal(0, CatalogSorting.Danish.Compare("æble", "ÆBLE"));
    }

    [Fact]
    public void OptionGroupsResolveInSortOrder()
    {
        Item Option(string name, bool usable = true, bool active = true) => new() { Id = Guid.NewGuid(), Name = name, UsableAsOption = usable, IsActive = active };
        var (shot, milk, hidden, unusable, gone) = (Option("Shot"), Option("Mælk"), Option("Skjult"), Option("Nej", usable: false), Option("Væk"));
        gone.IsDeleted = true;
        var missing = Guid.NewGuid();
        var items = new[] { shot, milk, hidden, unusable, gone }.ToDictionary(i => i.Id);
        var extras = new OptionGroup { Id = Guid.NewGuid(), Name = "Ekstra", SortOrder = 2, ItemIds = [shot.Id, shot.Id, hidden.Id, missing] };
        var drinks = new OptionGroup { Id = Guid.NewGuid(), Name = "Drikke", SortOrder = 1, ItemIds = [milk.Id, unusable.Id, gone.Id] };
        var empty = new OptionGroup { Id = Guid.NewGuid(), Name = "Tom", SortOrder = 0, ItemIds = [unusable.Id] };
        var deleted = new OptionGroup { Id = Guid.NewGuid(), Name = "Slettet", IsDeleted = true, ItemIds = [shot.Id] };
        var coffee = new Item { Id = Guid.NewGuid(), OptionGroupIds = [extras.Id, drinks.Id, empty.Id, deleted.Id], HiddenOptionIds = [hidden.Id] };
        // Only groups linked from the item count, and deleted groups are skipped; the rest are
        // ordered by SortOrder, so Drikke (1) comes before Ekstra (2). Within a group, duplicates
        // collapse to one, and hidden, unknown, non-option and deleted items are removed. Tom
        // keeps nothing and is left out.
        var resolved = OptionResolver.Resolve(coffee, [extras, drinks, empty, deleted, new OptionGroup { Id = Guid.NewGuid(), ItemIds = [shot.Id] }], items);
        Assert.Equal([("Drikke", "Mælk"), ("Ekstra", "Shot")], resolved.Select(r => (r.Group.Name, string.Join(",", r.Options.Select(o => o.Name)))));
    }

    [Fact]
    public void JsonListsAndAppointmentLabels()
    {
        var ids = new List<Guid> { Guid.NewGuid(), Guid.NewGuid() };
        // Ids round-trip through Write and Read. Null writes [], while JSON null and malformed
        // text read as empty.
        Assert.Equal(ids, GuidListJson.Read(GuidListJson.Write(ids)));
        Assert.Equal("[]", GuidListJson.Write(null!));
        Assert.Empty(GuidListJson.Read("null"));
        Assert.Empty(GuidListJson.Read("[1,"));
        // Same treats null as an empty list and is order-sensitive. Hash depends on the contents,
        // not on the collection type.
        Assert.True(GuidListJson.Same(null, []));
        Assert.False(GuidListJson.Same(ids, [ids[1], ids[0]]));
        Assert.Equal(GuidListJson.Hash([.. ids]), GuidListJson.Hash(ids));

        var options = new List<AppointmentOption> { new() { ItemName = "Farve", PriceOre = 30000, DurationMin = 20 }, new() { ItemName = " " } };
        var json = AppointmentOption.Write(options);
        Assert.Contains("\"itemName\":\"Farve\"", json);
        Assert.Equal(30000, AppointmentOption.Read(json)[0].PriceOre);
        Assert.Equal("[]", AppointmentOption.Write(null));
        Assert.Empty(AppointmentOption.Read("{"));
        // Label joins the service and option names with +, skipping blank option names. With no
        // options it is just the service name.
        Assert.Equal("Klip + Farve", AppointmentOption.Label("Klip", options));
        Assert.Equal("Klip", AppointmentOption.Label("Klip", null));
        Assert.Equal("Klip + Farve", new AppointmentService { ItemName = "Klip", Options = options }.Label);
    }

    [Fact]
    public void OrderNumbersSeriesAndLayoutKeys()
    {
        // Order numbers are padded to six digits. The piece suffix is padded to two digits and
        // grows past 99.
        Assert.Equal(("R-000042", "R-300001-03", "R-300001-100"), (Order.FormatOrderNo(42), Order.PieceBarcode("R-300001", 3), Order.PieceBarcode("R-300001", 100)));
        Assert.True(Order.IsValidOrderNo("R-1"));
        // A valid number needs R- followed by at least one digit.
        Assert.False(Order.IsValidOrderNo("R1234567"));
        Assert.False(Order.IsValidOrderNo("R-"));
        // The expected value restates the rule: one plus the sum of the two character codes,
        // modulo 9.
        Assert.Equal(1 + ('K' + '1') % 9, OrderNumberSeries.Legacy("K1"));
        Assert.Equal(300000, OrderNumberSeries.Offset(3));
        // Number parses the digits after R-, and rejects a negative value, a 16-digit value and
        // empty text.
        Assert.Equal(300001, OrderNumberSeries.Number("R-300001"));
        Assert.Null(OrderNumberSeries.Number("R--1"));
        Assert.Null(OrderNumberSeries.Number("R-" + new string('1', 16)));
        Assert.Null(OrderNumberSeries.Number(""));
        // Series 3 covers 300001 to 399999. The offset itself and the start of the next series are
        // outside, matching Range.
        Assert.True(OrderNumberSeries.InSeries(399999, 3));
        Assert.False(OrderNumberSeries.InSeries(300000, 3));
        Assert.False(OrderNumberSeries.InSeries(400000, 3));
        Assert.Equal(("R-300001", "R-399999"), OrderNumberSeries.Range(3));

        var printer = Guid.NewGuid();
        var key = PrinterLayoutKeys.For("tag.layout", printer);
        Assert.Equal("tag.layout@" + printer.ToString("D"), key);
        // For appends @ and the D-format guid, and TryParse splits the key back into its parts.
        Assert.True(PrinterLayoutKeys.TryParse(key, out var baseKey, out var parsed));
        Assert.Equal(("tag.layout", printer), (baseKey, parsed));
        Assert.False(PrinterLayoutKeys.TryParse("menu.layout@" + printer, out baseKey, out parsed));
        // An unsupported base key fails and resets the outputs to an empty string and Guid.Empty.
        // The x suffix and an empty base key also fail.
        Assert.Equal(("", Guid.Empty), (baseKey, parsed));
        Assert.False(PrinterLayoutKeys.TryParse("receipt.layout@x", out _, out _));
        Assert.False(PrinterLayoutKeys.TryParse("@" + printer, out _, out _));
    }

    [Fact]
    public void Vocabularies()
    {
        // Unknown periods fall back to the Z-rapport label, and validity is case-sensitive.
        Assert.Equal(("Kalenderdag", "Z-rapport"), (TransferPeriods.Label("calendarDay"), TransferPeriods.Label("x")));
        Assert.True(TransferPeriods.IsValid("businessDay"));
        Assert.False(TransferPeriods.IsValid("Z"));
        // Clip-card kinds map null to an empty label, while gift-card kinds return an unknown kind
        // unchanged.
        Assert.Equal(("Retur af brugt vare", ""), (ClipCardUseKinds.Label("unredeem"), ClipCardUseKinds.Label(null)));
        Assert.Equal(("Retur af varer (tilbage på kortet)", "x"), (GiftCardEntryKinds.Label("unredeem"), GiftCardEntryKinds.Label("x")));
        // Of these kinds, only redeem counts as activity; adjust and expire do not.
        Assert.True(LoyaltyEntryKinds.IsActivity("redeem"));
        Assert.False(LoyaltyEntryKinds.IsActivity("adjust"));
        Assert.False(LoyaltyEntryKinds.IsActivity("expire"));
        Assert.Equal(("Mærke", "bon"), (PrinterRoles.Label("tag"), PrinterRoles.Label("bon")));
        // Unknown role labels return the input. Legacy maps drawer and null to Receipt, and
        // IsValid is case-sensitive.
        Assert.Equal((PrinterRole.Workshop, PrinterRole.Receipt, PrinterRole.Receipt), (PrinterRoles.Legacy("workshop"), PrinterRoles.Legacy("drawer"), PrinterRoles.Legacy(null)));
        Assert.True(PrinterRoles.IsValid("drawer"));
        Assert.False(PrinterRoles.IsValid("Drawer"));
        // Network printers are shop-scoped, and a null scope gets the network label.
        Assert.Equal(("shop", "Netværk (delt i butikken)", "Lokal (én kasse)"), (PrinterScopes.For(PrinterConnectionType.Network), PrinterScopes.Label(null), PrinterScopes.Label("register")));
        Assert.False(PrinterScopes.IsValid("Shop"));
        // The platform is read from the version suffix after trimming, ignoring case. Null falls
        // back to Windows.
        Assert.Equal(("Android", "iOS", "Windows"), (RegisterPlatform.Of(" 3.1.0-Android "), RegisterPlatform.Of("3.1-ios"), RegisterPlatform.Of(null)));
        Assert.Equal(("S5 (PAX)", "Sunmi"), (TerminalSuppliers.Label(TerminalSupplier.S5), TerminalSuppliers.Label(TerminalSupplier.Sunmi)));
        Assert.False(TerminalSuppliers.IsAvailable(TerminalSupplier.Sunmi));
        Assert.Equal(TerminalSupplier.S5, TerminalSuppliers.FromFlavor(" S5 "));
        Assert.Equal(TerminalSupplier.S5, TerminalSuppliers.Effective(new TerminalDevice { AppFlavor = "s5" }));
        // Flavours are trimmed and compared ignoring case, and a _Production suffix is ignored. A
        // device with no flavour gets the default supplier.
        Assert.Equal(TerminalSupplier.Verifone, TerminalSuppliers.Effective(new TerminalDevice()));
        Assert.Equal(TerminalSupplier.S5, TerminalSuppliers.Effective(new TerminalDevice { AppFlavor = "S5_Production" }));
        // Mismatch reports when the flavour names a supplier other than the stored one. An unknown
        // flavour gives null.
        Assert.Equal("Terminalen er en Verifone, men står som S5 (PAX)", TerminalSuppliers.Mismatch(new TerminalDevice { Supplier = TerminalSupplier.S5, AppFlavor = "Verifone_Production" }));
        Assert.Equal("Terminalen er en Verifone, men står som S5 (PAX)", TerminalSuppliers.Mismatch(new TerminalDevice { Supplier = TerminalSupplier.S5, AppFlavor = "verifone" }));
        Assert.Null(TerminalSuppliers.Mismatch(new TerminalDevice { Supplier = TerminalSupplier.S5, AppFlavor = "unknown" }));
    }
}
