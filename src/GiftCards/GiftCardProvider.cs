using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.GiftCards;

/// <summary>Gavekort-udbyder: et navn med en kort kode, formål og momssats.</summary>
public sealed class GiftCardProvider
{
    [JsonPropertyName("id")] public Guid Id { get; set; }
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    /// <summary>Kort kode (A–Z/0–9) — se <see cref="GiftCardProviders.CodeFrom"/>.</summary>
    [JsonPropertyName("code")] public string Code { get; set; } = "";
    [JsonPropertyName("purpose")] public string Purpose { get; set; } = GiftCardPurposes.Single;
    /// <summary>0 eller 25 %.</summary>
    [JsonPropertyName("vatRate")] public int VatRate { get; set; } = 25;
    [JsonPropertyName("active")] public bool Active { get; set; } = true;

    public bool IsMulti => GiftCardPurposes.IsMulti(Purpose);

    /// <summary>Udbyderens varenummer: <c>GAVEKORT-{Code}</c>.</summary>
    public string Sku => GiftCardTypes.SkuPrefix + Code;
}

/// <summary>Reglerne for indstillingen <see cref="SettingKey"/>.</summary>
public static class GiftCardProviders
{
    /// <summary>Indstillingsnøglen. <c>Value</c> er et JSON-array der læses via <see cref="FromJsonOrEmpty"/>.</summary>
    public const string SettingKey = "giftcards.providers";

    /// <summary>Højst 20 udbydere.</summary>
    public const int MaxProviders = 20;

    private static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };

    /// <summary>Serialiserer til det gemte indstillingsformat.</summary>
    public static string ToJson(IEnumerable<GiftCardProvider> p) => JsonSerializer.Serialize(p.ToList(), Json);

    /// <summary>Læser det gemte format; tom/ugyldig → tom liste. Udbydere uden id udelades.</summary>
    public static List<GiftCardProvider> FromJsonOrEmpty(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new();
        try
        {
            var list = JsonSerializer.Deserialize<List<GiftCardProvider>>(json, Json) ?? new();
            list.RemoveAll(p => p is null);
            // Null fields from the JSON are turned into empty strings, so IsValidCode and Sku
            // never see null.
            foreach (var p in list) { p.Name ??= ""; p.Code ??= ""; p.Purpose = GiftCardPurposes.Normalize(p.Purpose); }
            return list.Where(p => p.Id != Guid.Empty).ToList();
        }
        catch (JsonException) { return new(); }
    }

    /// <summary>Kan værdien læses som gavekort-udbydere? Tom er gyldig.</summary>
    public static bool IsValidJson(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return true;
        try { JsonSerializer.Deserialize<List<GiftCardProvider>>(json, Json); return true; }
        catch (JsonException) { return false; }
    }

    /// <summary>Udleder en kode fra et navn: op til 12 tegn A–Z/0–9. Æ/Ø/Å skrives som AE/OE/AA.
    /// Starter den med et tal, sættes "X" foran. Intet brugbart tilbage → tom streng.</summary>
    public static string CodeFrom(string? name)
    {
        // Letters are upper-cased before Æ/Ø/Å are replaced, so lower-case æ/ø/å are replaced too;
        // other letters outside A–Z are dropped.
        var c = new string(((name ?? "").ToUpperInvariant()
            .Replace("Æ", "AE").Replace("Ø", "OE").Replace("Å", "AA"))
            .Where(ch => (ch is >= 'A' and <= 'Z') || (ch is >= '0' and <= '9')).ToArray());
        // The "X" prefix keeps the code starting with a letter, as IsValidCode requires. Example:
        // "7-Eleven" gives "X7ELEVEN".
        if (c.Length > 0 && c[0] is >= '0' and <= '9') c = "X" + c;
        // The code is cut to 12 characters after the prefix is added, so the prefix uses one of
        // the 12.
        return c.Length <= 12 ? c : c[..12];
    }

    /// <summary>Gyldig kode: 1–12 tegn A–Z/0–9 der starter med et bogstav, og ikke den reserverede <c>WELLAVEX</c>.</summary>
    public static bool IsValidCode(string? code)
    {
        if (string.IsNullOrEmpty(code) || code.Length > 12) return false;
        if (code[0] is not (>= 'A' and <= 'Z')) return false;
        if (!code.All(ch => (ch is >= 'A' and <= 'Z') || (ch is >= '0' and <= '9'))) return false;
        // The reserved code is refused because its SKU would be GAVEKORT-WELLAVEX.
        return code != "WELLAVEX";
    }

    /// <summary>Alle problemer i listen (tom = ingen).</summary>
    public static List<string> Validate(IReadOnlyList<GiftCardProvider> providers)
    {
        var problems = new List<string>();
        if (providers.Count > MaxProviders) problems.Add($"Højst {MaxProviders} gavekort-udbydere.");
        foreach (var p in providers)
        {
            var who = string.IsNullOrWhiteSpace(p.Name) ? "(uden navn)" : p.Name.Trim();
            if (string.IsNullOrWhiteSpace(p.Name)) problems.Add("En gavekort-udbyder mangler et navn.");
            else if (p.Name.Trim().Length > 40) problems.Add($"{who}: navnet må højst være 40 tegn.");

            if (!IsValidCode(p.Code)) problems.Add($"{who}: koden skal være 1–12 tegn (A–Z og 0–9) og starte med et bogstav.");
            if (p.Purpose is not (GiftCardPurposes.Single or GiftCardPurposes.Multi)) problems.Add($"{who}: vælg enkeltformål eller flerformål.");
            if (!p.IsMulti && p.VatRate is not (0 or 25)) problems.Add($"{who}: momssatsen skal være 25 % eller 0 %.");
        }

        // Codes are compared exactly (ordinal) because valid codes contain only upper-case
        // A–Z/0–9.
        foreach (var dup in providers.Where(p => !string.IsNullOrWhiteSpace(p.Code)).GroupBy(p => p.Code).Where(g => g.Count() > 1))
            problems.Add($"Koden {dup.Key} bruges af flere udbydere.");

        return problems;
    }
}
