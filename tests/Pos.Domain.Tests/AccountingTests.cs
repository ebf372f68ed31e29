/*
 * Checks the accounting builders through the vouchers they return: ZVoucherBuilder.Build for one Z
 * report, BuildPeriod for a set of transactions, CashReceiptVoucher for expense receipts, plus
 * CardAccountRouting and AccountingMapping's JSON, Fields and Validate. Each test builds
 * transactions with Tx, Line and Pay against the full mapping from Map, then compares the exact
 * ordered entry list, the Danish errors and the notes. Throughout, sales and liabilities are
 * credited as negative øre, payments and cash drawn in are debited as positive øre, and tax-free
 * or liability entries carry "none" as their fourth field.
 */
using Pos.Domain.Accounting;
using Pos.Domain.Entities;
using Pos.Domain.Enums;

namespace Pos.Domain.Tests;

/// <summary>Account mapping, card routing and the Z-report, period and expense vouchers.</summary>
public class AccountingTests
{
    /// <summary>
    /// Every account is filled, including provider "ABC", so a test can null out or break one
    /// account to reach a fallback or an error.
    /// </summary>
    static AccountingMapping Map() => new()
    {
        DefaultSalesAccount = 1000, CashAccount = 5500, CardAccount = 5510, DankortAccount = 5520, AmexAccount = 5530,
        MobilePayAccount = 5600, MobilePayTerminalAccount = 5610, TipsAccount = 2700, RoundingAccount = 3900,
        GiftCardAccount = 2800, ClipCardAccount = 2900, CustomerAccount = 5700, OnlinePaymentAccount = 5800,
        ForeignCashAccount = 5501, CashInAccount = 5900, CashOutAccount = 5910, CashDifferenceAccount = 3950,
        BankDepositAccount = 5990, ClaimCompensationAccount = 4500, GiftCardProviderAccounts = new() { ["ABC"] = 2810 },
    };

    /// <summary>
    /// TransId is "T" plus the number, which is what error texts quote as the receipt ("kvittering
    /// T1").
    /// </summary>
    static CashTransaction Tx(long nr, TransType type = TransType.Sale, string register = "K1") =>
        new() { RegisterId = register, Nr = nr, TransId = "T" + nr, TransType = type };

    /// <summary>
    /// VAT defaults to 25; kind, account and sku are the fields that steer a line away from the
    /// default sales account.
    /// </summary>
    static TransactionLine Line(long ore, int vat = 25, string? kind = null, string? account = null, string? sku = null) =>
        new() { Description = "Vare", AmountInOre = ore, VatRate = vat, LineKind = kind, AccountNumber = account, Sku = sku };

    static TransactionPayment Pay(PaymentType type, long ore, string? brand = null) => new() { PaymentType = type, AmountOre = ore, CardBrand = brand };

    /// <summary>
    /// The cash figures are zero with no difference or deposit, so only the transactions produce
    /// entries.
    /// </summary>
    static ZVoucherBuilder.Result Period(AccountingMapping map, params CashTransaction[] txs) =>
        ZVoucherBuilder.BuildPeriod("Dag", "ref", new DateOnly(2026, 1, 5), txs, new ZVoucherBuilder.CashFigures(0, 0, null, null), map);

    [Fact]
    public void ZReportVoucherPostsSalesPaymentsAndCashFigures()
    {
        // Each cash figure posts as a pair: 5000 in gives 5500 +5000 and 5900 -5000; 2000 out
        // gives 5910 +2000 and 5500 -2000; a -300 difference gives 5500 -300 and 3950 +300; the
        // 10000 deposit gives 5990 +10000 and 5500 -10000.
        var z = new ZReport { Id = Guid.Parse("11111111-2222-3333-4444-555555555555"), ReportNo = 7, RegisterId = "K1", PeriodEnd = new DateTime(2026, 1, 5, 18, 0, 0),
            CashInOre = 5000, CashOutOre = 2000, CashDifferenceOre = -300, BankDepositOre = 10000 };
        var sale = Tx(1);
        sale.Lines.AddRange([Line(40000), Line(10000, vat: 0)]);
        sale.Tips.Add(new TransactionTip { AmountOre = 2000 });
        sale.Payments.Add(Pay(PaymentType.DebitCard, 52000, "VISA/DANKORT"));
        var cash = Tx(2);
        // The padded account is trimmed and used, so this line credits 1010 instead of 1000.
        cash.Lines.Add(Line(9995, account: " 1010 "));
        // Paying 10000 for 9995 leaves 5 øre, which is credited as -5 to RoundingAccount 3900.
        cash.Payments.Add(Pay(PaymentType.Cash, 10000));
        var training = Tx(3); training.TrainingId = true; training.Lines.Add(Line(100));
        var voided = Tx(4); voided.VoidTransaction = true; voided.Lines.Add(Line(100));
        // A cash withdrawal of -500 produces no entry in the expected list, and neither do the
        // training and voided transactions.
        var withdrawal = Tx(5, TransType.Withdrawal); withdrawal.Payments.Add(Pay(PaymentType.Cash, -500));

        // The transactions are passed out of order, yet the expected entries list transaction 1
        // before transaction 2.
        var result = ZVoucherBuilder.Build(z, [cash, withdrawal, voided, training, sale], Map());
        Assert.True(result.Ok);
        Assert.Equal("Z-rapport 7 kasse K1", result.Voucher.Text);
        // The reference ends in "-z-" followed by the report id's 32 hex digits with no dashes.
        Assert.EndsWith("-z-11111111222233334444555555555555", result.Voucher.ExternalReference);
        Assert.Equal(new DateOnly(2026, 1, 5), result.Voucher.Date);
        Assert.Equal(
        [
            new VoucherEntry(2700, -2000, "Drikkepenge", "none"), new VoucherEntry(1000, -40000, "Salg"), new VoucherEntry(1000, -10000, "Salg (momsfrit)", "none"),
            new VoucherEntry(5520, 52000, "Dankort"), new VoucherEntry(1010, -9995, "Salg"), new VoucherEntry(3900, -5, "Øreafrunding"), new VoucherEntry(5500, 10000, "Kontant"),
            new VoucherEntry(5500, 5000, "Pengeindskud"), new VoucherEntry(5900, -5000, "Pengeindskud"), new VoucherEntry(5910, 2000, "Pengeudtag"), new VoucherEntry(5500, -2000, "Pengeudtag"),
            new VoucherEntry(5500, -300, "Kassedifference"), new VoucherEntry(3950, 300, "Kassedifference"), new VoucherEntry(5990, 10000, "Til banken"), new VoucherEntry(5500, -10000, "Til banken"),
        ], result.Voucher.Entries);
        // Debits 52000+10000+5000+2000+300+10000 and credits
        // 2000+40000+10000+9995+5+5000+2000+300+10000 both come to 79300.
        Assert.Equal((79300L, 79300L), (result.Voucher.DebitOre, result.Voucher.CreditOre));
    }

    [Fact]
    public void MissingAccountIsReportedInDanishWithoutBalanceError()
    {
        // Without a tips account, the 2050 øre tip is reported with its amount formatted as "20,50
        // kr".
        var map = Map();
        map.TipsAccount = null;
        var t = Tx(1);
        // "12a" is not a number; the line is still posted to sales account 1000, as Entries[0]
        // shows.
        t.Lines.Add(Line(10000, account: "12a"));
        t.Tips.Add(new TransactionTip { AmountOre = 2050 });
        t.Payments.Add(Pay(PaymentType.Cash, 12050));
        var result = Period(map, t);
        Assert.False(result.Ok);
        // Only the two missing or invalid accounts are reported; no extra balance error is added.
        Assert.Equal(["Bogføringskontoen \"12a\" på Vare (kvittering T1) er ikke et kontonummer.",
                      "Der mangler en konto for Drikkepenge (skyldig til medarbejdere) (20,50 kr). Udfyld den under Regnskab · Kontoplan."], result.Errors);
        Assert.Equal(new VoucherEntry(1000, -10000, "Salg"), result.Voucher.Entries[0]);
    }

    [Fact]
    public void PaymentsRouteByKindBrandAndRegister()
    {
        var t = Tx(1);
        t.Lines.Add(Line(100000));
        // The payments cover 90000 of the 100000 sale; the remaining 10000 is the XYZ gift card,
        // which has no provider account and so becomes an error instead of an entry.
        t.Payments.AddRange([Pay(PaymentType.CreditCard, 10000, " amex "), Pay(PaymentType.CreditCard, 10000), Pay(PaymentType.MobilePay, 10000),
            new TransactionPayment { PaymentType = PaymentType.MobilePay, AmountOre = 10000, TerminalId = "T-1" },
            new TransactionPayment { PaymentType = PaymentType.Cash, AmountOre = 20000, ForeignCurrency = "EUR", ChangeDkkOre = 2000 },
            Pay(PaymentType.CustomerAccount, 10000), Pay(PaymentType.GiftCard, 10000), Pay(PaymentType.GiftCard, 10000, " ABC "), Pay(PaymentType.GiftCard, 10000, "XYZ")]);
        var result = Period(Map(), t);
        Assert.Equal(
        [
            new VoucherEntry(1000, -100000, "Salg"), new VoucherEntry(5530, 10000, "American Express"), new VoucherEntry(5510, 10000, "Kort"),
            new VoucherEntry(5600, 10000, "MobilePay"), new VoucherEntry(5610, 10000, "MobilePay via terminal"), new VoucherEntry(5501, 22000, "Kontant EUR"),
            new VoucherEntry(5500, -2000, "Kontant (byttepenge i DKK)"), new VoucherEntry(5700, 10000, "Salg på kundekonto", "none"),
            new VoucherEntry(2800, 10000, "Betalt med gavekort", "none"), new VoucherEntry(2810, 10000, "Betalt med gavekort ABC", "none"),
        ], result.Voucher.Entries);
        Assert.Equal(["Der mangler en konto for Gavekort XYZ (100,00 kr). Udfyld den under Regnskab · Kontoplan."], result.Errors);
        // The brandless credit card payment goes to CardAccount and adds a note instead of an
        // error.
        Assert.Equal(["1 kortbetaling(er) uden kortmærke er bogført på Kort. En terminal kan melde MobilePay som et almindeligt kort – tjek terminalens afstemning."], result.Notes);

        // On a register ending "-WEB", card and MobilePay payments are merged into one
        // OnlinePaymentAccount entry of 20000.
        var web = Tx(2, register: "K1-WEB");
        web.Lines.Add(Line(20000));
        web.Payments.AddRange([Pay(PaymentType.DebitCard, 10000, "Dankort"), Pay(PaymentType.MobilePay, 10000)]);
        Assert.Equal([new VoucherEntry(1000, -20000, "Salg"), new VoucherEntry(5800, 20000, "Onlinebetalinger (Stripe)")], Period(Map(), web).Voucher.Entries);

        var odd = Tx(3);
        odd.Lines.Add(Line(100));
        // 6 is not a declared PaymentType value (GiftCard is 5 and CustomerAccount is 7), so the
        // builder reports it by number.
        odd.Payments.Add(Pay((PaymentType)6, 100));
        Assert.Equal(["Ukendt betalingsform 6 på kvittering T3."], Period(Map(), odd).Errors);
    }

    [Fact]
    public void CardLinesGiftCardsClipCardsAndClaims()
    {
        var t = Tx(1);
        // Each kind posts the negated line amount to its own account: clip card sale 30000 becomes
        // 2900 -30000, redeemed -5000 becomes 2900 +5000, and the external gift card's sku
        // "GAVEKORT-ABC" selects provider account 2810.
        t.Lines.AddRange([Line(30000, kind: "clipCardSale"), Line(-5000, kind: "clipCardRedeemed"), Line(20000, kind: "giftCardSale"),
            Line(-4000, vat: 0, kind: "giftCardRedeemed"), Line(-3000, kind: "externalGiftCard", sku: "GAVEKORT-ABC"), Line(-1000, kind: "claimCompensation")]);
        // 30000-5000+20000-4000-3000-1000 leaves 37000 to pay in cash.
        t.Payments.Add(Pay(PaymentType.Cash, 37000));
        var result = Period(Map(), t);
        Assert.True(result.Ok);
        Assert.Equal(
        [
            new VoucherEntry(2900, -30000, "Klippekort solgt"), new VoucherEntry(2900, 5000, "Klippekort brugt"), new VoucherEntry(2800, -20000, "Gavekort solgt"),
            new VoucherEntry(2800, 4000, "Gavekort brugt", "none"), new VoucherEntry(2810, 3000, "Gavekort ABC brugt"), new VoucherEntry(4500, 1000, "Erstatning (reklamation)", "none"),
            new VoucherEntry(5500, 37000, "Kontant"),
        ], result.Voucher.Entries);

        // Without the liability accounts these lines are ordinary sales.
        var map = Map();
        // With these accounts null, all three lines fold into one sales entry: 30000+20000-1000 =
        // 49000.
        map.ClipCardAccount = null; map.GiftCardAccount = null; map.ClaimCompensationAccount = null;
        var plain = Tx(2);
        plain.Lines.AddRange([Line(30000, kind: "clipCardSale"), Line(20000, kind: "giftCardSale"), Line(-1000, kind: "claimCompensation")]);
        plain.Payments.Add(Pay(PaymentType.Cash, 49000));
        Assert.Equal([new VoucherEntry(1000, -49000, "Salg"), new VoucherEntry(5500, 49000, "Kontant")], Period(map, plain).Voucher.Entries);
    }

    [Fact]
    public void ReceivingPaymentsPostToLiabilities()
    {
        var gift = Tx(1, TransType.ReceivingPayment);
        // A multi-purpose gift card sold on a receiving payment is credited to GiftCardAccount,
        // not to sales.
        gift.Lines.Add(Line(9995, vat: 0, kind: "giftCardSaleMulti"));
        gift.Payments.Add(Pay(PaymentType.Cash, 10000));
        var onAccount = Tx(2, TransType.ReceivingPayment);
        onAccount.Payments.Add(Pay(PaymentType.DebitCard, 5000, "Dankort"));
        // The last argument maps a register to its own rounding account, so the 5 øre from K1 goes
        // to 3901 instead of 3900.
        var result = ZVoucherBuilder.BuildPeriod("Dag", "ref", new DateOnly(2026, 1, 5), [gift, onAccount],
            new ZVoucherBuilder.CashFigures(0, 0, 0, -5), Map(), register => register == "K1" ? 3901 : null);
        Assert.True(result.Ok);
        Assert.Equal(
        [
            new VoucherEntry(2800, -9995, "Gavekort solgt (flerformål)", "none"), new VoucherEntry(3901, -5, "Øreafrunding"), new VoucherEntry(5500, 10000, "Kontant"),
            new VoucherEntry(5700, -5000, "Indbetaling på kundekonto", "none"), new VoucherEntry(5520, 5000, "Dankort"),
        ], result.Voucher.Entries);
    }

    [Fact]
    public void UnbalancedVoucherIsNeverOk()
    {
        var t = Tx(1, TransType.ReceivingPayment);
        t.Lines.Add(Line(10000, kind: "something"));
        t.Payments.Add(Pay(PaymentType.Cash, 10000));
        var map = Map();
        // A negative account number counts as missing, so the error names the customer account and
        // the 100,00 kr it would have carried.
        map.CustomerAccount = -1;
        var result = Period(map, t);
        Assert.Equal(["Der mangler en konto for Kundekonto (debitor) (100,00 kr). Udfyld den under Regnskab · Kontoplan."], result.Errors);
        // An empty period is Ok and has no entries.
        var empty = Period(Map());
        Assert.True(empty.Ok);
        Assert.Empty(empty.Voucher.Entries);
    }

    [Fact]
    public void PeriodReferenceAndWebRegister()
    {
        var shop = Guid.Parse("abcdef01-2345-6789-abcd-ef0123456789");
        // The reference holds the shop id's first 12 hex digits, "b" or "c" for the day kind, and
        // the date as yyyyMMdd.
        Assert.EndsWith("-p-abcdef012345-b-20260105", ZVoucherBuilder.PeriodReference(shop, "businessDay", new DateOnly(2026, 1, 5)));
        Assert.EndsWith("-p-abcdef012345-c-20260105", ZVoucherBuilder.PeriodReference(shop, "calendarDay", new DateOnly(2026, 1, 5)));
        // The "GAVEKORT-" prefix is stripped to get the provider code; a value without it comes
        // back unchanged.
        Assert.Equal("ABC", ZVoucherBuilder.ProviderCode("GAVEKORT-ABC"));
        Assert.Equal("X", ZVoucherBuilder.ProviderCode("X"));
        // Only the exact "-WEB" suffix is shown to count as a web register; "-web" does not.
        Assert.False(ZVoucherBuilder.IsWebRegister("K1-web"));
    }

    [Fact]
    public void MappingJsonValidateAndFields()
    {
        var map = Map();
        // Converting to JSON and back keeps all fields and the provider dictionary.
        var back = AccountingMapping.FromJsonOrDefault(map.ToJson());
        Assert.Equal(map.Fields(), back.Fields());
        Assert.Equal(2810, back.GiftCardProviderAccounts["ABC"]);
        // Unset accounts are still written, as camelCase keys with null values.
        Assert.Contains("\"otherCardAccount\":null", map.ToJson());
        // Malformed JSON and a JSON null both fall back to an empty mapping.
        Assert.Null(AccountingMapping.FromJsonOrDefault("{oops").CashAccount);
        Assert.Null(AccountingMapping.FromJsonOrDefault("null").CashAccount);
        Assert.Equal(20, map.Fields().Count());
        Assert.Equal(("Standard salgskonto", (int?)1000), map.Fields().First());

        // A zero or negative account number is rejected wherever it appears; an expense account is
        // named by its name when its number is invalid, otherwise by its number.
        var bad = new AccountingMapping { CashAccount = 0, GiftCardProviderAccounts = new() { ["X"] = -1 },
            ExpenseAccounts = [new ExpenseAccount(0, "Husleje"), new ExpenseAccount(4000, new string('n', 81), "I25-lang-kode")] };
        Assert.Equal(["Kontant: kontonummeret skal være et positivt tal", "Gavekort-udbyder X: kontonummeret skal være et positivt tal", "Udgiftskonto Husleje: kontonummeret skal være et positivt tal",
                      "Udgiftskonto 4000: navnet må højst være 80 tegn", "Udgiftskonto 4000: momskoden må højst være 10 tegn"], bad.Validate());
        // 51 expense accounts is one more than Validate allows.
        Assert.Equal(["Højst 50 udgiftskonti til udlægsbilag"], new AccountingMapping { ExpenseAccounts = Enumerable.Range(1, 51).Select(i => new ExpenseAccount(i, "K")).ToList() }.Validate());
    }

    [Fact]
    public void CardAndMobilePayRoutingFallBack()
    {
        // DankortAccount 0 counts as unset, which is why Dankort falls back to CardAccount.
        var map = new AccountingMapping { CardAccount = 5510, DankortAccount = 0, OtherCardAccount = 5540, MobilePayAccount = 5600, MobilePayTerminalAccount = 5610 };
        Assert.Equal((5510, "Kort", "Kort"), CardAccountRouting.Card(map, "Dankort"));
        // Brand matching trims the brand, and an unknown brand goes to OtherCardAccount.
        Assert.Equal((5540, "Andre kort", "Andre kort"), CardAccountRouting.Card(map, " Mastercard "));
        // A card reported with the MobilePay brand is routed like MobilePay through a terminal.
        Assert.Equal((5610, "MobilePay via terminal", "MobilePay via terminal"), CardAccountRouting.Card(map, "mobilepay"));
        Assert.Equal((5610, "MobilePay via terminal", "MobilePay via terminal"), CardAccountRouting.MobilePay(map, viaTerminal: true));
        Assert.Equal((5600, "MobilePay", "MobilePay"), CardAccountRouting.MobilePay(map, viaTerminal: false));
        map.MobilePayTerminalAccount = null;
        // Without a terminal account, MobilePay through a terminal falls back to MobilePayAccount.
        Assert.Equal((5600, "MobilePay", "MobilePay"), CardAccountRouting.MobilePay(map, viaTerminal: true));
    }

    [Fact]
    public void ExpenseVoucherBalancesOrGivesReasons()
    {
        var id = Guid.Parse("00000000-0000-0000-0000-0000000000aa");
        // The VAT code and the text are trimmed before they are used.
        var receipt = new CashReceipt { Id = id, Date = new DateOnly(2026, 2, 3), AmountOre = 12500, ExpenseAccount = 4000, VatCode = " I25 ", Text = " Kaffe " };
        var result = CashReceiptVoucher.Build(receipt, Map());
        Assert.True(result.Ok);
        // The balancing account is CashOutAccount, and the text is "Udlæg" plus the date as
        // dd-MM-yyyy and the text.
        Assert.Equal(("Udlæg 03-02-2026: Kaffe", (int?)5910), (result.Voucher.Text, result.Voucher.BalancingAccount));
        // The reference ends in "-r-" followed by the receipt id's hex digits.
        Assert.EndsWith("-r-000000000000000000000000000000aa", result.Voucher.ExternalReference);
        Assert.Equal([new VoucherEntry(4000, 12500, "Udgift", "I25"), new VoucherEntry(5910, -12500, "Pengeudtag", "none")], result.Voucher.Entries);
        // A blank text leaves only the date in the voucher text.
        Assert.Equal("Udlæg 03-02-2026", CashReceiptVoucher.Text(new CashReceipt { Date = new DateOnly(2026, 2, 3), Text = " " }));

        var none = CashReceiptVoucher.Build(new CashReceipt { Date = receipt.Date }, new AccountingMapping());
        // All three problems are reported together, and no entries are built.
        Assert.Equal(["Bilagets beløb skal være større end 0.", "Vælg udgiftskontoen for bilaget.",
                      "Der mangler en konto for Pengeudtag. Udfyld den under Regnskab · Kontoplan (udlægsbilag bogføres mod den)."], none.Errors);
        Assert.Empty(none.Voucher.Entries);
        receipt.ExpenseAccount = 5910;
        // Choosing the cash-out account as the expense account is rejected, because it would debit
        // and credit the same account.
        Assert.Equal(["Udgiftskontoen må ikke være kontoen for Pengeudtag – vælg kontoen for selve udgiften."], CashReceiptVoucher.Build(receipt, Map()).Errors);
    }
}
