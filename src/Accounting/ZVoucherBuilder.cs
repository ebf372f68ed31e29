using Pos.Domain.Entities;
using Pos.Domain.Enums;

namespace Pos.Domain.Accounting;

/// <summary>
/// Builds one balanced accounting voucher from a Z-report or a period closing: its receipts, the cash
/// figures and the shop's account mapping.
///
/// <para>Posting logic, per receipt:
/// <list type="bullet">
///   <item><description>each sales line credits the sales account of its line (or the default sales account);</description></item>
///   <item><description>gift cards, clip cards and claim compensations post to their own liability or expense accounts;</description></item>
///   <item><description>each payment then debits the account of how it was paid
///     — cash, debit card, credit card, MobilePay, gift card or the customer account;</description></item>
///   <item><description>a tip is posted to the staff liability (<see cref="AccountingMapping.TipsAccount"/>);</description></item>
///   <item><description>whatever ore the payments and the lines differ by goes to the rounding account.</description></item>
/// </list>
/// Then come the cash figures: cash in/out, the cash difference and any cash taken to the bank.</para>
/// </summary>
public static class ZVoucherBuilder
{
    /// <summary>The external reference the voucher of a Z-report posts under.</summary>
    public static string ExternalReference(ZReport z) => "wellavex-z-" + z.Id.ToString("N");

    /// <summary>
    /// Builds the voucher for a closing register.
    /// <paramref name="roundingAccount"/> takes a receipt's register id and returns the rounding account
    /// for that register; without one (or when it returns none) <see cref="AccountingMapping.RoundingAccount"/> is used.
    /// </summary>
    public static Result Build(ZReport z, IEnumerable<CashTransaction> transactions,
        AccountingMapping map, Func<string, int?>? roundingAccount = null)
    {
        // The text and reference both come from the report, so posting the same report again
        // yields the same external reference.
        var text = $"Z-rapport {z.ReportNo} kasse {z.RegisterId}";
        return Core(transactions, new CashFigures(z.CashInOre, z.CashOutOre, z.CashDifferenceOre, z.BankDepositOre),
            DateOnly.FromDateTime(z.PeriodEnd), text, ExternalReference(z), map, roundingAccount);
    }

    // --- Period closings (dagsafslutning) --------------------------------------------------------

    /// <summary>
    /// The external reference a period closing posts under: shop, kind of closing and day.
    /// </summary>
    public static string PeriodReference(Guid shopId, string kind, DateOnly day)
        => $"wellavex-p-{shopId.ToString("N")[..12]}-{(kind == "businessDay" ? "b" : "c")}-{day:yyyyMMdd}";

    /// <summary>
    /// Builds the voucher for a period closing over <paramref name="transactions"/> in that period,
    /// with the cash figures of the closing in <paramref name="cash"/>.
    /// </summary>
    public static Result BuildPeriod(string text, string reference, DateOnly date,
        IEnumerable<CashTransaction> transactions, CashFigures cash, AccountingMapping map,
        Func<string, int?>? roundingAccount = null)
        => Core(transactions, cash, date, text, reference, map, roundingAccount);

    /// <summary>
    /// Amounts use a sign convention: positive is debit, negative is credit. Every receipt posts
    /// its credits and then its debits.
    /// </summary>
    private static Result Core(IEnumerable<CashTransaction> transactions, CashFigures cash, DateOnly date,
        string text, string reference, AccountingMapping map, Func<string, int?>? roundingAccount)
    {
        var errors = new List<string>();
        var notes = new List<string>();
        var cardsWithoutBrand = 0;

        var entries = new List<VoucherEntry>();
        var missing = new Dictionary<string, long>(); // account label -> amount that could not be posted

        void Post(int? account, long amountOre, string text, string label, string? vatCode = null)
        {
            // Zero posts nothing. A missing account is summed per label and reported as an error.
            if (amountOre == 0)
                return;
            if (account is null or <= 0)
            {
                // The absolute amount is summed, so a label reports the total that could not be
                // posted in either direction. The entry itself is dropped, so the voucher only
                // balances once every account is mapped.
                missing[label] = missing.GetValueOrDefault(label) + Math.Abs(amountOre);
                return;
            }
            entries.Add(new VoucherEntry(account.Value, amountOre, text, vatCode));
        }

        // The register's own rounding account when one is given, otherwise the shop's.
        int? RoundingAccountFor(CashTransaction t)
            => roundingAccount?.Invoke(t.RegisterId) is int account && account > 0 ? account : map.RoundingAccount;

        // Training and voided receipts never reach the books, and cash management receipts are
        // left out because their cash comes in through the report's cash figures below. Ordering
        // by register and number keeps the entry order the same from run to run.
        foreach (var t in transactions.Where(t => !t.TrainingId && !t.VoidTransaction && !t.TransType.IsCashManagement()).OrderBy(t => t.RegisterId).ThenBy(t => t.Nr))
        {
            var gross = t.Lines.Sum(l => l.AmountInOre);
            var paymentNet = t.Payments.Sum(p => p.AmountOre);
            var tips = t.Tips.Sum(t => t.AmountOre);

            // Tips are owed to the staff.
            Post(map.TipsAccount, -tips, "Drikkepenge", "Drikkepenge (skyldig til medarbejdere)", "none");

            if (t.TransType == TransType.ReceivingPayment && t.Lines.Count > 0
                && t.Lines.All(l => l.LineKind == GiftCards.GiftCardLineKinds.SaleMulti))
            {
                // Gift card sold: a liability instead of revenue.
                Post(map.GiftCardAccount, -gross, "Gavekort solgt (flerformål)", "Gavekort (skyldig værdi)", "none");
                // The rounding is what the payments differ from the lines and tips by. With lines
                // of 9,995 ore, a tip of 0 and a cash payment of 10,000 ore, 5 ore is credited to
                // rounding, so the voucher stays balanced.
                Post(RoundingAccountFor(t), -(paymentNet - gross - tips), "Øreafrunding", "Øreafrunding");
            }
            else if (t.TransType == TransType.ReceivingPayment)
            {
                // A payment onto the customer account: the lines when there are any, otherwise the payments.
                Post(map.CustomerAccount, -(t.Lines.Count > 0 ? gross : paymentNet), "Indbetaling på kundekonto", "Kundekonto (debitor)", "none");
                // Without lines the customer account is credited exactly the payments, so there is
                // nothing left to round.
                if (t.Lines.Count > 0) Post(RoundingAccountFor(t), -(paymentNet - gross - tips), "Øreafrunding", "Øreafrunding");
            }
            else
            {
                foreach (var l in t.Lines)
                {
                    var exempt = l.VatRate == 0m;
                    // A line may carry its own sales account; without one the default sales account is used.
                    int? salesAccount = null;
                    if (!string.IsNullOrWhiteSpace(l.AccountNumber))
                    {
                        // NumberStyles.None rejects signs, spaces inside the number and thousands
                        // separators, so only plain digits count. An unparsable number is reported
                        // and the line falls back to the default sales account.
                        if (int.TryParse(l.AccountNumber.Trim(), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var parsed) && parsed > 0)
                            salesAccount = parsed;
                        else
                            errors.Add($"Bogføringskontoen \"{l.AccountNumber}\" på {l.Description} (kvittering {t.TransId}) er ikke et kontonummer.");
                    }

                    // A clip card sold or used moves through its prepaid liability account when one is
                    // mapped; unmapped it falls back to an ordinary sale.
                    var clips = ClipCards.ClipCardLineKinds.All.Contains(l.LineKind ?? "");
                    // Clip card lines are taken before the switch, so with the account mapped they
                    // never reach the gift card or sales cases.
                    if (clips && map.ClipCardAccount is > 0)
                    {
                        Post(map.ClipCardAccount, -l.AmountInOre,
                            ClipCards.ClipCardLineKinds.IsSale(l.LineKind) ? "Klippekort solgt" : "Klippekort brugt",
                            "Klippekort (forudbetalt)", exempt ? "none" : null);
                        continue;
                    }
                    switch (l.LineKind)
                    {
                        case GiftCards.GiftCardLineKinds.SaleMulti:
                            // Unlike the other cases, this one has no mapping guard, so an
                            // unmapped gift card account ends up in the missing list instead of
                            // falling through to sales.
                            Post(map.GiftCardAccount, -l.AmountInOre, "Gavekort returneret (flerformål)", "Gavekort (skyldig værdi)", "none");
                            break;
                        // With no gift card account mapped, these kinds fall through to default
                        // and post as ordinary sales.
                        case GiftCards.GiftCardLineKinds.Sale or GiftCards.GiftCardLineKinds.Redeemed when map.GiftCardAccount is > 0:
                            Post(map.GiftCardAccount, -l.AmountInOre,
                                l.LineKind == GiftCards.GiftCardLineKinds.Sale ? "Gavekort solgt" : "Gavekort brugt",
                                "Gavekort (skyldig værdi)", exempt ? "none" : null);
                            break;
                        // An unmapped claim account likewise falls through to ordinary sales.
                        case var kind when Orders.ClaimLineKinds.IsCompensation(kind) && map.ClaimCompensationAccount is > 0:
                            Post(map.ClaimCompensationAccount, -l.AmountInOre, "Erstatning (reklamation)", "Erstatninger (reklamationer)", "none");
                            break;
                        case GiftCards.GiftCardLineKinds.External:
                            // Another provider's gift card posts on that provider's account – see AccountingMapping.
                            var provider = ProviderCode(l.Sku);
                            Post(ProviderAccount(map, provider), -l.AmountInOre,
                                $"Gavekort {provider} brugt", AccountingMapping.Labels.GiftCardProvider(provider), exempt ? "none" : null);
                            break;
                        default:
                            Post(salesAccount ?? map.DefaultSalesAccount, -l.AmountInOre,
                                exempt ? "Salg (momsfrit)" : "Salg",
                                "Standard salgskonto", exempt ? "none" : null);
                            break;
                    }
                }

                // What the payments differ from the lines and tips by, to the ore.
                Post(RoundingAccountFor(t), -(paymentNet - gross - tips), "Øreafrunding", "Øreafrunding");
            }

            // Card and MobilePay payments of the web shop go to the online payments account when it is mapped.
            var onlineToStripe = IsWebRegister(t.RegisterId) && map.OnlinePaymentAccount is > 0;

            foreach (var pay in t.Payments)
            {
                switch (pay.PaymentType)
                {
                    case PaymentType.Cash:
                        // Foreign cash: the amount plus the change given in DKK goes to the foreign cash
                        // account, the change leaves the cash account. Without that account mapped it is
                        // ordinary cash.
                        if (!string.IsNullOrEmpty(pay.ForeignCurrency) && map.ForeignCashAccount is > 0)
                        {
                            var change = pay.ChangeDkkOre ?? 0;
                            // Foreign cash is debited with the amount plus the change given, and
                            // the change is then credited to the DKK cash account. With a 200 kr
                            // amount and 20 kr change, 220 kr is debited to foreign cash and 20 kr
                            // leaves the cash account.
                            Post(map.ForeignCashAccount, pay.AmountOre + change,
                                "Kontant " + pay.ForeignCurrency, "Fremmed valuta (kontant)");
                            Post(map.CashAccount, -change, "Kontant (byttepenge i DKK)", "Kontant");
                        }
                        else Post(map.CashAccount, pay.AmountOre, "Kontant", "Kontant");
                        break;
                    case PaymentType.DebitCard:
                    case PaymentType.CreditCard:
                        if (onlineToStripe)
                        {
                            Post(map.OnlinePaymentAccount, pay.AmountOre, "Onlinebetalinger (Stripe)", "Onlinebetalinger (Stripe)");
                        }
                        else
                        {
                            var card = CardAccountRouting.Card(map, pay.CardBrand);
                            // This only counts brandless cards for the note below. The routing
                            // still decides the account.
                            if (string.IsNullOrWhiteSpace(pay.CardBrand)) cardsWithoutBrand++;
                            Post(card.Account, pay.AmountOre, card.Message, card.Label);
                        }
                        break;
                    case PaymentType.MobilePay:
                        if (onlineToStripe)
                        {
                            Post(map.OnlinePaymentAccount, pay.AmountOre, "Onlinebetalinger (Stripe)", "Onlinebetalinger (Stripe)");
                        }
                        else
                        {
                            // A terminal payment carries its terminal ids, a till payment never does.
                            var mobile = CardAccountRouting.MobilePay(map, pay.TerminalRequestId.HasValue || !string.IsNullOrEmpty(pay.TerminalId));
                            Post(mobile.Account, pay.AmountOre, mobile.Message, mobile.Label);
                        }
                        break;
                    case PaymentType.CustomerAccount:
                        Post(map.CustomerAccount, pay.AmountOre, "Salg på kundekonto", "Kundekonto (debitor)", "none");
                        break;
                    case PaymentType.GiftCard:
                        // Paying with a gift card settles the liability instead of creating revenue.
                        if (string.IsNullOrWhiteSpace(pay.CardBrand))
                        {
                            Post(map.GiftCardAccount, pay.AmountOre, "Betalt med gavekort", "Gavekort (skyldig værdi)", "none");
                        }
                        else
                        {
                            // A card with a provider settles on the provider's account.
                            var cardBrand = pay.CardBrand.Trim();
                            Post(ProviderAccount(map, cardBrand), pay.AmountOre,
                                $"Betalt med gavekort {cardBrand}", AccountingMapping.Labels.GiftCardProvider(cardBrand), "none");
                        }
                        break;
                    default:
                        // An unknown payment type posts nothing, so the voucher will not balance,
                        // and the error explains why.
                        errors.Add($"Ukendt betalingsform {(int)pay.PaymentType} på kvittering {t.TransId}.");
                        break;
                }
            }
        }

        // The report's own cash movements.
        Post(map.CashAccount,   cash.CashInOre,  "Pengeindskud",  "Kontant");
        // Each cash figure posts as a pair of entries, so the figure keeps the voucher balanced on
        // its own.
        Post(map.CashInAccount, -cash.CashInOre, "Pengeindskud",  "Pengeindskud");
        Post(map.CashOutAccount, cash.CashOutOre, "Pengeudtag",    "Pengeudtag");
        Post(map.CashAccount,   -cash.CashOutOre, "Pengeudtag",    "Kontant");

        if (cash.DifferenceOre is { } difference && difference != 0)
        {
            // A surplus is positive, a deficit negative.
            Post(map.CashAccount, difference, "Kassedifference", "Kontant");
            Post(map.CashDifferenceAccount, -difference, "Kassedifference", "Kassedifference");
        }

        // Only a positive deposit is posted. Zero or negative deposits are ignored.
        if (cash.BankDepositOre is { } deposit && deposit > 0)
        {
            Post(map.BankDepositAccount, deposit, "Til banken", "Til banken");
            Post(map.CashAccount, -deposit, "Til banken", "Kontant");
        }

        // This is only worth a note when the shop maps separate card accounts, because otherwise
        // every card lands on one account anyway.
        if (cardsWithoutBrand > 0
            && (map.DankortAccount is > 0 || map.AmexAccount is > 0 || map.OtherCardAccount is > 0 || map.MobilePayTerminalAccount is > 0))
        {
            // Card payments without a brand cannot be told apart from the separately mapped cards.
            var falls = map.OtherCardAccount is > 0 ? "Andre kort" : "Kort";
            notes.Add($"{cardsWithoutBrand} kortbetaling(er) uden kortmærke er bogført på " +
                      $"{falls}. En terminal kan melde MobilePay som et almindeligt kort – tjek terminalens afstemning.");
        }

        foreach (var (label, amount) in missing)
        {
            errors.Add($"Der mangler en konto for {label} ({Kr(amount)} kr). " +
                       "Udfyld den under Regnskab · Kontoplan.");
        }

        // Entries with the same account, VAT code and text are merged. Pairs that cancel each
        // other to zero are dropped.
        var rows = entries
            .GroupBy(e => (e.Account, e.VatCode, e.Text))
            .Select(g => new VoucherEntry(g.Key.Account, g.Sum(e => e.AmountOre), g.Key.Text, g.Key.VatCode))
            .Where(e => e.AmountOre != 0)
            .ToList();

        var voucher = new AccountingVoucher
        {
            Date = date,
            Text = text,
            ExternalReference = reference,
            Entries = rows,
            BalancingAccount = map.CashAccount,
        };

        // The balance check runs only when there are no other errors, because those errors already
        // leave the voucher unbalanced.
        if (errors.Count == 0 && !voucher.IsBalanced)
            errors.Add($"Bilaget balancerer ikke (debet {Kr(voucher.DebitOre)} kr, kredit {Kr(voucher.CreditOre)} kr).");

        return new Result(voucher, errors) { Notes = notes };
    }

    public sealed record Result(AccountingVoucher Voucher, List<string> Errors)
    {
        public List<string> Notes { get; init; } = new();
        /// <summary>
        /// Ok checks the balance again, so a voucher that failed the balance check is never Ok even
        /// though Errors holds the message.
        /// </summary>
        public bool Ok => Errors.Count == 0 && Voucher.IsBalanced;
    }

    public sealed record CashFigures(long CashInOre, long CashOutOre, long? DifferenceOre, long? BankDepositOre);

    /// <summary>The provider code of a gift card SKU: everything after "GAVEKORT-".</summary>
    public static string ProviderCode(string? sku)
        => sku?.StartsWith("GAVEKORT-", StringComparison.Ordinal) == true
            ? sku["GAVEKORT-".Length..] : sku ?? "";

    /// <summary>
    /// A provider code that is absent from the mapping returns null, and the amount is then
    /// reported as missing under that provider's label.
    /// </summary>
    private static int? ProviderAccount(AccountingMapping map, string code)
        => map.GiftCardProviderAccounts is { } accounts && accounts.TryGetValue(code, out var account)
            ? account : null;

    /// <summary>For voucher notes — the same Danish kr format as the Z-rapport.</summary>
    public static string Kr(long ore) => (ore / 100m).ToString("N2", Da);
    private static readonly System.Globalization.CultureInfo Da = System.Globalization.CultureInfo.GetCultureInfo("da-DK");

    /// <summary>
    /// Whether <paramref name="registerId"/> is a web shop register: its id ends in "-WEB".
    /// </summary>
    public static bool IsWebRegister(string registerId) => registerId != null && registerId.EndsWith("-WEB", StringComparison.Ordinal);
}
