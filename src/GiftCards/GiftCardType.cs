using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.GiftCards;

/// <summary>En gavekort-type: en vare kasserne sælger som et gavekort.</summary>
/// <remarks>
/// Typerne gemmes som ét JSON-array under indstillingen <see cref="GiftCardTypes.SettingKey"/>.
/// </remarks>
public sealed class GiftCardType
{
    [JsonPropertyName("id")] public Guid Id { get; set; }
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    /// <summary>Faste værdier i kr.</summary>
    [JsonPropertyName("values")] public List<decimal> Values { get; set; } = new();
    /// <summary>Kunden må selv indtaste et beløb (indenfor min/maks).</summary>
    [JsonPropertyName("freeAmount")] public bool FreeAmount { get; set; }
    [JsonPropertyName("minAmount")] public decimal? MinAmount { get; set; }
    [JsonPropertyName("maxAmount")] public decimal? MaxAmount { get; set; }
    /// <summary>Måneder fra salg til udløb. <c>null</c> = ingen udløbsdato.</summary>
    [JsonPropertyName("expiryMonths")] public int? ExpiryMonths { get; set; }
    [JsonPropertyName("purpose")] public string Purpose { get; set; } = GiftCardPurposes.Single;
    [JsonPropertyName("vatRate")] public int VatRate { get; set; } = 25;
    [JsonPropertyName("active")] public bool Active { get; set; } = true;
    [JsonPropertyName("items")] public List<GiftCardTypeItem> Items { get; set; } = new();

    /// <summary>Flerformål.</summary>
    public bool IsMulti => GiftCardPurposes.IsMulti(Purpose);

    /// <summary>Momssatsen kortets <b>salg</b> bogføres med: 0 % ved flerformål, ellers <see cref="VatRate"/>.</summary>
    public int SaleVatRate => IsMulti ? 0 : VatRate;

    /// <summary>Mindste/største beløb i øre (null hvis ingen grænse).</summary>
    public long? MinOre => MinAmount is { } v ? Money.FromDecimal(v) : null;
    public long? MaxOre => MaxAmount is { } v ? Money.FromDecimal(v) : null;

    /// <summary>Hvorfor dette beløb ikke kan bruges (null = det kan det).</summary>
    public string? AmountProblem(long ore)
    {
        // Zero and negative amounts are refused before the limits, so a missing minimum never lets
        // a 0-øre card through.
        if (ore <= 0) return "Beløbet skal være over 0 kr.";
        if (MinOre is { } min && ore < min) return $"Gavekortet skal være på mindst {Money.FormatDkk(min)}.";
        if (MaxOre is { } max && ore > max) return $"Gavekortet må højst være på {Money.FormatDkk(max)}.";
        // The global ceiling applies even when MaxAmount is unset or set higher, so a type can
        // never sell a card above MaxValueOre.
        if (ore > GiftCardTypes.MaxValueOre) return $"Gavekortet må højst være på {Money.FormatDkk(GiftCardTypes.MaxValueOre)}.";
        return null;
    }
}

/// <summary>Reglerne for indstillingen <see cref="SettingKey"/>.</summary>
public static class GiftCardTypes
{
    /// <summary>Indstillingsnøglen. <c>Value</c> er et JSON-array der læses via <see cref="FromJsonOrEmpty"/>.</summary>
    public const string SettingKey = "giftcards.types";

    /// <summary>Højst 20 typer.</summary>
    public const int MaxTypes = 20;

    /// <summary>Højst 10 faste værdier pr. type.</summary>
    public const int MaxValuesPerType = 10;

    /// <summary>Højeste beløb i øre (50.000 kr.).</summary>
    public const long MaxValueOre = 5_000_000;

    /// <summary>Varegruppen alle gavekort ligger under.</summary>
    public const string GroupName = "Gavekort";

    /// <summary>Præfiks på et gavekorts varenummer.</summary>
    public const string SkuPrefix = "GAVEKORT-";

    /// <summary>
    /// Case-insensitive names let hand-edited settings with "ID" or "Name" still map onto the
    /// JsonPropertyName fields.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };

    /// <summary>Serialiserer til det gemte indstillingsformat.</summary>
    public static string ToJson(IEnumerable<GiftCardType> types) => JsonSerializer.Serialize(types.ToList(), Json);

    /// <summary>Læser det gemte format; tom/ugyldig → tom liste. Typer uden id udelades.</summary>
    public static List<GiftCardType> FromJsonOrEmpty(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new();
        try
        {
            // A JSON "null" literal deserializes to null, so it is read as an empty list rather
            // than failing.
            var list = JsonSerializer.Deserialize<List<GiftCardType>>(json, Json) ?? new();
            list.RemoveAll(t => t is null);
            foreach (var t in list)
            {
                // Løst skrevet JSON kan udelade felter — normaliser til tomme værdier.
                t.Values ??= new();
                // An explicit null in the JSON overrides the property initializer, so these lists
                // can be null here despite the non-nullable type.
                t.Items ??= new();
                t.Name ??= "";
                // Purpose is normalized so later checks against Single/Multi compare the canonical
                // spelling.
                t.Purpose = GiftCardPurposes.Normalize(t.Purpose);
            }
            // A type without an id cannot be referenced, so it is dropped rather than kept with
            // Guid.Empty.
            return list.Where(t => t.Id != Guid.Empty).ToList();
        }
        catch (JsonException) { return new(); }
    }

    /// <summary>Kan værdien læses som gavekort-typer? Tom er gyldig.</summary>
    public static bool IsValidJson(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return true;
        // Only JsonException is caught; this checks that the text parses, not that the types pass
        // Validate.
        try { JsonSerializer.Deserialize<List<GiftCardType>>(json, Json); return true; }
        catch (JsonException) { return false; }
    }

    /// <summary>Alle problemer i listen (tom = ingen).</summary>
    public static List<string> Validate(IReadOnlyList<GiftCardType> types)
    {
        var problems = new List<string>();
        if (types.Count > MaxTypes) problems.Add($"Højst {MaxTypes} gavekort-typer.");
        foreach (var t in types)
        {
            var who = string.IsNullOrWhiteSpace(t.Name) ? "(uden navn)" : t.Name.Trim();
            if (string.IsNullOrWhiteSpace(t.Name)) problems.Add("En gavekort-type mangler et navn.");
            else if (t.Name.Trim().Length > 40) problems.Add($"{who}: navnet må højst være 40 tegn.");

            // A type must offer something to sell: at least one fixed value, or a free amount.
            if (t.Values.Count == 0 && !t.FreeAmount) problems.Add($"{who}: angiv mindst én fast værdi, eller tillad valgfrit beløb.");
            if (t.Values.Count > MaxValuesPerType) problems.Add($"{who}: højst {MaxValuesPerType} faste værdier.");
            if (t.Values.Any(v => v <= 0 || Money.FromDecimal(v) > MaxValueOre))
                problems.Add($"{who}: en fast værdi skal være over 0 kr og højst {Money.FormatDkk(MaxValueOre)}.");
            // Distinct uses decimal equality, so 200 and 200.00 count as the same value.
            if (t.Values.Distinct().Count() != t.Values.Count) problems.Add($"{who}: den samme faste værdi står flere gange.");
            // Limits are checked after conversion to øre, so a value just over 50.000 kr. is
            // caught even with extra decimals.
            if (t.MinAmount is { } mn && (mn <= 0 || Money.FromDecimal(mn) > MaxValueOre)) problems.Add($"{who}: mindste beløb skal være over 0 kr (eller tomt).");
            if (t.MaxAmount is { } mx && (mx <= 0 || Money.FromDecimal(mx) > MaxValueOre)) problems.Add($"{who}: højeste beløb skal være over 0 kr og højst {Money.FormatDkk(MaxValueOre)} (eller tomt).");
            // Both bounds must be set to compare; a single bound is never in conflict.
            if (t.MinAmount is { } a && t.MaxAmount is { } b && a > b) problems.Add($"{who}: mindste beløb er større end højeste beløb.");
            if (t.ExpiryMonths is { } m && (m < 1 || m > 120)) problems.Add($"{who}: udløb skal være mellem 1 og 120 måneder (eller tomt = ingen udløbsdato).");
            if (t.Purpose is not (GiftCardPurposes.Single or GiftCardPurposes.Multi)) problems.Add($"{who}: vælg enkeltformål eller flerformål.");
            // VAT rate is only checked for single-purpose types, because multi-purpose sales
            // always use 0 % through SaleVatRate.
            if (!t.IsMulti && t.VatRate is not (0 or 25)) problems.Add($"{who}: momssatsen skal være 25 % eller 0 %.");
        }

        // Names are compared trimmed and case-insensitively in the current culture, so "Gavekort"
        // and " gavekort" collide.
        foreach (var dup in types.Where(t => !string.IsNullOrWhiteSpace(t.Name))
                                 .GroupBy(t => t.Name.Trim(), StringComparer.CurrentCultureIgnoreCase)
                                 .Where(g => g.Count() > 1))
            problems.Add($"Navnet {dup.Key} bruges af flere gavekort-typer.");

        return problems;
    }

    /// <summary>Produktnavnet på kortet: <c>"Gavekort 200 kr"</c> eller <c>"Gavekort (valgfrit beløb)"</c>.</summary>
    public static string ItemName(GiftCardType t, decimal? value) =>
        value is { } v ? $"{t.Name} {Money.FormatDkk(Money.FromDecimal(v))}" : $"{t.Name} (valgfrit beløb)";
}
