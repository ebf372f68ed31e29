/*
 * Holds the external system's account numbers that sales, payments and cash movements post to, as
 * nullable properties plus a provider-keyed dictionary and a list of expense accounts. The mapping
 * round-trips through JSON via ToJson and FromJsonOrDefault, which falls back to an empty mapping
 * on blank or malformed input. Validate walks Fields() for the single accounts, then checks the
 * provider dictionary and the expense list, returning messages prefixed with the Labels constants
 * instead of throwing.
 */
using System.Text.Json;

namespace Pos.Domain.Accounting;

/// <summary>Regnskab: kontonumrene i det eksterne system, som salg, betalinger og kassebevægelser bogføres på.</summary>
public sealed class AccountingMapping
{
    /// <summary>
    /// Null means the account is not set; Validate only rejects values that are set and zero or
    /// below.
    /// </summary>
    public int? DefaultSalesAccount { get; set; }
    public int? CashAccount { get; set; }
    public int? CardAccount { get; set; }
    public int? MobilePayAccount { get; set; }
    public int? CustomerAccount { get; set; }
    public int? ForeignCashAccount { get; set; }
    public int? CashDifferenceAccount { get; set; }
    public int? BankDepositAccount { get; set; }
    public int? CashInAccount { get; set; }
    public int? CashOutAccount { get; set; }
    /// <summary>Konto for onlinebetalinger (Stripe).</summary>
    public int? OnlinePaymentAccount { get; set; }

    /// <summary>Konto for klippekort-saldo som forudbetalt indtægt.</summary>
    public int? ClipCardAccount { get; set; }

    /// <summary>Konto for udstedte gavekort som skyldig værdi.</summary>
    public int? GiftCardAccount { get; set; }

    /// <summary>Konto for erstatninger ved reklamationer.</summary>
    public int? ClaimCompensationAccount { get; set; }

    /// <summary>Konto for drikkepenge (skyldig til medarbejderne).</summary>
    public int? TipsAccount { get; set; }

    /// <summary>Øreafrunding.</summary>
    public int? RoundingAccount { get; set; }

    /// <summary>Konti for de konkrete kortnetværk. Er en konto ikke sat, falder bogføringen tilbage til <see cref="CardAccount" />.</summary>
    public int? DankortAccount { get; set; }
    public int? AmexAccount { get; set; }
    public int? OtherCardAccount { get; set; }

    /// <summary>Konto for MobilePay via terminal. Er kontoen ikke sat, bogføres mod <see cref="MobilePayAccount" />.</summary>
    public int? MobilePayTerminalAccount { get; set; }

    /// <summary>Konti pr. gavekort-udbyder, nøglet på udbyderens kode.</summary>
    public Dictionary<string, int> GiftCardProviderAccounts { get; set; } = new();

    /// <summary>Udgiftskonti til udlægs-/kasseudgiftsbilag. Højst 50.</summary>
    public List<ExpenseAccount> ExpenseAccounts { get; set; } = new();

    /// <summary>Feltnavne til systemets meddelelser – ét sted.</summary>
    public static class Labels
    {
        /// <summary>
        /// These display names become the Label in Fields() and the prefix of each message Validate
        /// produces for a single account.
        /// </summary>
        public const string DefaultSales = "Standard salgskonto";
        public const string Cash = "Kontant";
        public const string Card = "Kort";
        public const string MobilePay = "MobilePay";
        public const string Customer = "Kundekonto (debitor)";
        public const string ForeignCash = "Fremmed valuta (kontant)";
        public const string CashDifference = "Kassedifference";
        public const string BankDeposit = "Til banken";
        public const string CashIn = "Pengeindskud";
        public const string CashOut = "Pengeudtag";
        public const string Rounding = "Øreafrunding";
        public const string OnlinePayment = "Onlinebetalinger (Stripe)";
        public const string ClipCard = "Klippekort (forudbetalt)";
        public const string GiftCard = "Gavekort (skyldig værdi)";
        public const string ClaimCompensation = "Erstatninger (reklamationer)";
        public const string Tips = "Drikkepenge (skyldig til medarbejdere)";
        public const string Dankort = "Dankort";
        public const string Amex = "American Express";
        public const string OtherCard = "Andre kort";
        public const string MobilePayTerminal = "MobilePay via terminal";
        /// <summary>
        /// The provider code is appended unchanged, so GiftCardProvider("XY") gives "Gavekort XY".
        /// </summary>
        public static string GiftCardProvider(string code) => "Gavekort " + code;
    }

    /// <summary>
    /// Web defaults give camelCase property names and case-insensitive reading;
    /// JsonIgnoreCondition.Never writes unset accounts as explicit nulls instead of omitting them.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.Never,
    };

    /// <summary>
    /// FromJsonOrDefault reads this output with the same options, so both must keep using Json.
    /// </summary>
    public string ToJson() => JsonSerializer.Serialize(this, Json);

    public static AccountingMapping FromJsonOrDefault(string? json)
    {
        // Null, empty or whitespace-only input gives an all-unset mapping rather than an error.
        if (string.IsNullOrWhiteSpace(json))
            return new AccountingMapping();
        try
        {
            // A literal JSON null deserializes to null and also becomes a fresh mapping. JSON that
            // sets giftCardProviderAccounts or expenseAccounts to null leaves those properties
            // null, which is why Validate guards them with ?? [].
            return JsonSerializer.Deserialize<AccountingMapping>(json, Json) ?? new AccountingMapping();
        }
        catch (JsonException)
        {
            // Only JsonException is caught; any other exception from deserialization propagates to
            // the caller.
            return new AccountingMapping();
        }
    }

    /// <summary>Hver angivet konto skal være et positivt nummer – også udgiftskontiene og gavekort-udbyderne; navne og
    /// momskoder på udgiftskontiene har en maksimal længde, og der må højst være 50 udgiftskonti.</summary>
    public List<string> Validate()
    {
        // Every problem is collected rather than stopping at the first, so an empty list means the
        // mapping passed all checks.
        var errors = new List<string>();
        foreach (var (label, account) in Fields())
        {
            // Unset accounts are skipped; for example, CashAccount = 0 produces "Kontant:
            // kontonummeret skal være et positivt tal".
            if (account is { } a && a <= 0)
                errors.Add($"{label}: kontonummeret skal være et positivt tal");
        }

        foreach (var (providerCode, accountNumber) in GiftCardProviderAccounts ?? [])
            if (accountNumber <= 0)
                errors.Add($"Gavekort-udbyder {providerCode}: kontonummeret skal være et positivt tal");

        // A single expense account can add up to three messages; one with number -1 and a
        // 90-character name gets both the number error and the name error.
        foreach (var acc in ExpenseAccounts ?? [])
        {
            if (acc.Number <= 0)
                errors.Add($"Udgiftskonto {acc.Name}: kontonummeret skal være et positivt tal");
            // A null name or VAT code counts as length 0 and passes.
            if ((acc.Name ?? "").Length > 80)
                errors.Add($"Udgiftskonto {acc.Number}: navnet må højst være 80 tegn");
            if ((acc.VatCode ?? "").Length > 10)
                errors.Add($"Udgiftskonto {acc.Number}: momskoden må højst være 10 tegn");
        }

        // The count check runs after the per-item checks, so a list of 51 entries reports any item
        // errors and then the count error.
        if ((ExpenseAccounts?.Count ?? 0) > 50)
            errors.Add("Højst 50 udgiftskonti til udlægsbilag");

        return errors;
    }

    /// <summary>Kontofelterne med visningsnavne.</summary>
    public IEnumerable<(string Label, int? Account)> Fields()
    {
        // The yield order sets the order of Validate's messages; the provider dictionary and the
        // expense accounts are not part of this sequence and are checked separately in Validate.
        yield return (Labels.DefaultSales, DefaultSalesAccount);
        yield return (Labels.Cash, CashAccount);
        yield return (Labels.Card, CardAccount);
        yield return (Labels.Dankort, DankortAccount);
        yield return (Labels.Amex, AmexAccount);
        yield return (Labels.OtherCard, OtherCardAccount);
        yield return (Labels.MobilePay, MobilePayAccount);
        yield return (Labels.MobilePayTerminal, MobilePayTerminalAccount);
        yield return (Labels.OnlinePayment, OnlinePaymentAccount);
        yield return (Labels.Customer, CustomerAccount);
        yield return (Labels.ClipCard, ClipCardAccount);
        yield return (Labels.GiftCard, GiftCardAccount);
        yield return (Labels.ClaimCompensation, ClaimCompensationAccount);
        yield return (Labels.ForeignCash, ForeignCashAccount);
        yield return (Labels.CashDifference, CashDifferenceAccount);
        yield return (Labels.BankDeposit, BankDepositAccount);
        yield return (Labels.CashIn, CashInAccount);
        yield return (Labels.CashOut, CashOutAccount);
        yield return (Labels.Tips, TipsAccount);
        yield return (Labels.Rounding, RoundingAccount);
    }
}
