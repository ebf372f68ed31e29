/*
 * Holds a salon's online payment rules for bookings and how they are resolved and stored. A
 * PaymentPolicy carries the payment mode, deposit or reservation fee amounts in øre, the
 * card-on-file choice and no-show and late-cancel fees, and can check them and describe them as
 * text. BookingPaymentSettings holds a default policy plus optional per-shop and per-service
 * overrides, picks the policy for a booking (service first, then shop, then default) and
 * round-trips the whole set through JSON. FromJson validates after reading and throws
 * ArgumentException on any problem; FromJsonOrDefault turns every such failure into empty
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Booking;

/// <summary>
/// Salonens onlinebetaling.
/// </summary>
public sealed class PaymentPolicy
{
    public const string ReservationFeeName = "Reservationsgebyr";
    public const string ReservationFeeSku = "RESERVATIONSGEBYR";
    public const string NoShowFeeName = "Udeblivelsesgebyr";
    public const string NoShowFeeSku = "UDEBLIVELSESGEBYR";
    public const string LateCancelFeeName = "Sen aflysning";
    public const string LateCancelFeeSku = "SENAFLYSNING";

    [JsonPropertyName("mode")] public OnlinePaymentMode Mode { get; set; }
    /// <summary>
    /// When both deposit fields are set, the percent wins: Validate checks the fixed amount only if
    /// the percent is null, and Describe shows the percent.
    /// </summary>
    [JsonPropertyName("depositPercent")] public int? DepositPercent { get; set; }
    [JsonPropertyName("depositFixedOre")] public long? DepositFixedOre { get; set; }
    /// <summary>Reservationsgebyr i øre, trækkes ikke fra prisen.</summary>
    [JsonPropertyName("feeOre")] public long? FeeOre { get; set; }

    /// <summary>
    /// Any value other than Forbidden passes Validate only if HasCancelFee is true.
    /// </summary>
    [JsonPropertyName("cardOnFile")] public CardOnFileMode CardOnFile { get; set; }

    /// <summary>Udeblivelsesgebyr som fast beløb i øre eller i procent.</summary>
    [JsonPropertyName("noShowFeeOre")] public long? NoShowFeeOre { get; set; }
    /// <summary>
    /// As with the deposit, the percent takes precedence over the fixed amount in both Validate and
    /// DescribeCardAndFees.
    /// </summary>
    [JsonPropertyName("noShowFeePercent")] public int? NoShowFeePercent { get; set; }

    /// <summary>Gebyr ved sen aflysning som fast beløb i øre eller i procent.</summary>
    [JsonPropertyName("lateCancelFeeOre")] public long? LateCancelFeeOre { get; set; }
    [JsonPropertyName("lateCancelFeePercent")] public int? LateCancelFeePercent { get; set; }

    /// <summary>Om der er et udeblivelsesgebyr eller et gebyr ved sen aflysning.</summary>
    [JsonIgnore] public bool HasCancelFee =>
        (NoShowFeeOre is > 0 || NoShowFeePercent is > 0)
        || (LateCancelFeeOre is > 0 || LateCancelFeePercent is > 0);

    /// <summary>
    /// A new instance is built on every access, so changing the returned policy never affects
    /// another caller's default.
    /// </summary>
    public static PaymentPolicy None => new() { Mode = OnlinePaymentMode.None };

    /// <summary>
    /// Every property is a value type or nullable value type, so the copy shares no state with the
    /// original.
    /// </summary>
    public PaymentPolicy Copy() => new()
    {
        Mode = Mode,
        DepositPercent = DepositPercent,
        DepositFixedOre = DepositFixedOre,
        FeeOre = FeeOre,
        CardOnFile = CardOnFile,
        NoShowFeeOre = NoShowFeeOre,
        NoShowFeePercent = NoShowFeePercent,
        LateCancelFeeOre = LateCancelFeeOre,
        LateCancelFeePercent = LateCancelFeePercent,
    };

    /// <summary>
    /// Collects every problem instead of stopping at the first; each message starts with where, and
    /// an empty list means the policy is valid.
    /// </summary>
    public List<string> Validate(string where)
    {
        var errors = new List<string>();
        // CardOnFile and NoShowFee are named enum members but are still rejected as a mode; card
        // storage is set through the CardOnFile property instead.
        if (!Enum.IsDefined(Mode) || Mode is OnlinePaymentMode.CardOnFile or OnlinePaymentMode.NoShowFee) errors.Add($"{where}: ukendt betalingsform.");
        if (!Enum.IsDefined(CardOnFile)) errors.Add($"{where}: ukendt valg for at gemme kort.");
        if (NoShowFeePercent is { } np && (np < 1 || np > 100)) errors.Add($"{where}: udeblivelsesgebyr i procent skal være 1–100.");
        // Amounts are in øre, so 100–1,000,000 means 1–10,000 kr; a fixed fee of 0 or 50 øre is
        // rejected, while null passes.
        if (NoShowFeePercent is null && NoShowFeeOre is { } nf && (nf < 100 || nf > 1_000_000)) errors.Add($"{where}: udeblivelsesgebyret skal være 1–10.000 kr.");
        if (LateCancelFeePercent is { } lp && (lp < 1 || lp > 100)) errors.Add($"{where}: gebyr ved sen aflysning i procent skal være 1–100.");
        if (LateCancelFeePercent is null && LateCancelFeeOre is { } lf && (lf < 100 || lf > 1_000_000)) errors.Add($"{where}: gebyret ved sen aflysning skal være 1–10.000 kr.");
        // HasCancelFee counts only positive values, so a fee set to 0 does not satisfy this rule.
        if (CardOnFile != CardOnFileMode.Forbidden && !HasCancelFee) errors.Add($"{where}: \"Gem kort ved booking\" kræver et udeblivelsesgebyr eller et gebyr ved sen aflysning.");

        if (Mode == OnlinePaymentMode.Deposit)
        {
            if (DepositPercent is null && DepositFixedOre is null)
                errors.Add($"{where}: skriv depositum som beløb eller procent.");
            if (DepositPercent is { } p && (p < 1 || p > 100)) errors.Add($"{where}: depositum i procent skal være 1–100.");
            if (DepositPercent is null && DepositFixedOre is { } o && (o < 100 || o > 1_000_000)) errors.Add($"{where}: depositum skal være 1–10.000 kr.");
        }
        // FeeOre is checked only in this mode; in other modes any value is left unvalidated.
        if (Mode == OnlinePaymentMode.ReservationFee)
        {
            if (FeeOre is null) errors.Add($"{where}: skriv reservationsgebyret i kr.");
            else if (FeeOre is < 100 or > 1_000_000) errors.Add($"{where}: reservationsgebyret skal være 1–10.000 kr.");
        }
        return errors;
    }

    /// <summary>
    /// None and any other unmatched mode fall through to payment in the salon; a missing amount is
    /// formatted as 0.
    /// </summary>
    public string Describe() => Mode switch
    {
        OnlinePaymentMode.ReservationFee => "Reservationsgebyr " + Money.FormatDkk(FeeOre ?? 0) + " (trækkes ikke fra prisen)",
        OnlinePaymentMode.Deposit => DepositPercent is { } p
            ? $"Depositum {p} %"
            : "Depositum " + Money.FormatDkk(DepositFixedOre ?? 0),
        OnlinePaymentMode.Full => "Hele beløbet betales online",
        OnlinePaymentMode.Optional => "Kunden vælger: online eller i salonen",
        _ => "Betaling i salonen",
    };

    /// <summary>
    /// Kortvalg og gebyrer som én linje.
    /// </summary>
    public string DescribeCardAndFees()
    {
        // Returns an empty string when cards are forbidden and no fee is set.
        var parts = new List<string>();
        if (CardOnFile == CardOnFileMode.Required) parts.Add("Kort gemmes ved booking");
        else if (CardOnFile == CardOnFileMode.WhenNoPrepayment) parts.Add("Kort gemmes, når der ikke betales forud");
        if (NoShowFeePercent is { } np) parts.Add($"udeblivelsesgebyr {np} %");
        else if (NoShowFeeOre is > 0) parts.Add("udeblivelsesgebyr " + Money.FormatDkk(NoShowFeeOre.Value));
        if (LateCancelFeePercent is { } lp) parts.Add($"gebyr ved sen aflysning {lp} %");
        else if (LateCancelFeeOre is > 0) parts.Add("gebyr ved sen aflysning " + Money.FormatDkk(LateCancelFeeOre.Value));
        return string.Join(" · ", parts);
    }
}

/// <summary>
/// Betalingspolitik for salonen som standard, pr. butik og pr. behandling.
/// </summary>
public sealed class BookingPaymentSettings
{
    /// <summary>
    /// Shared by reading and writing: null properties are left out of the output, and enums are
    /// written and read as camelCase strings.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) },
    };

    public const string SettingKey = "booking.payment";
    public const int HoldMinutes = 30;

    /// <summary>
    /// New settings start with no online payment, so every shop and service pays in the salon until
    /// overrides are added.
    /// </summary>
    [JsonPropertyName("default")] public PaymentPolicy Default { get; set; } = PaymentPolicy.None;
    [JsonPropertyName("shops")] public Dictionary<Guid, PaymentPolicy>? Shops { get; set; }
    [JsonPropertyName("services")] public Dictionary<Guid, PaymentPolicy>? Services { get; set; }

    public string ToJson() => JsonSerializer.Serialize(this, Json);
    public PaymentPolicy ForShop(Guid shopId) => Shops is not null && Shops.TryGetValue(shopId, out var p) ? p : Default;
    /// <summary>
    /// A service override applies in every shop, because it is keyed by item id alone; for example,
    /// a service policy beats a shop policy for the same booking.
    /// </summary>
    public PaymentPolicy PolicyFor(Guid shopId, Guid itemId) =>
        Services is not null && Services.TryGetValue(itemId, out var p) ? p : ForShop(shopId);

    /// <summary>
    /// True as soon as any single policy, including an override that is never reached, takes
    /// payment online or stores a card.
    /// </summary>
    [JsonIgnore] public bool AnyOnline =>
        AllPolicies.Any(p => p.Mode != OnlinePaymentMode.None || p.CardOnFile != CardOnFileMode.Forbidden);

    /// <summary>
    /// Order is default, then shops, then services; policies that appear more than once are not
    /// deduplicated.
    /// </summary>
    [JsonIgnore] public IEnumerable<PaymentPolicy> AllPolicies =>
        new[] { Default }.Concat(Shops?.Values ?? Enumerable.Empty<PaymentPolicy>())
        .Concat(Services?.Values ?? Enumerable.Empty<PaymentPolicy>());

    public List<string> Validate()
    {
        var errors = Default.Validate("Standard");
        foreach (var (_, p) in Shops ?? new()) errors.AddRange(p.Validate("Butik"));
        // Messages are labelled only "Butik" or "Behandling", without the id of the shop or
        // service concerned.
        foreach (var (_, p) in Services ?? new()) errors.AddRange(p.Validate("Behandling"));
        return errors;
    }

    public static BookingPaymentSettings FromJson(string json)
    {
        BookingPaymentSettings? settings;
        // A JSON syntax error and a null result raise the same ArgumentException message.
        try { settings = JsonSerializer.Deserialize<BookingPaymentSettings>(json, Json); }
        catch (JsonException) { throw new ArgumentException("Indstillingerne for betaling kan ikke læses."); }
        if (settings is null) throw new ArgumentException("Indstillingerne for betaling kan ikke læses.");
        // An explicit "default": null in the JSON would leave Default null, so it is reset to None
        // before validation dereferences it.
        settings.Default ??= PaymentPolicy.None;
        // All validation messages are joined with spaces into a single exception message.
        if (settings.Validate() is { Count: > 0 } errors) throw new ArgumentException(string.Join(" ", errors));
        return settings;
    }

    public static BookingPaymentSettings FromJsonOrDefault(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new();
        // Only ArgumentException is caught, which covers both unreadable and invalid JSON, so
        // either one yields fresh default settings.
        try { return FromJson(json); } catch (ArgumentException) { return new(); }
    }
}
