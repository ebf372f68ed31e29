/*
 * Holds one role's discount ceilings and converts them to and from JSON. Effective is the lenient
 * entry: blank, unreadable or null JSON falls back to the single legacy percentage, which
 * FromLegacy applies to manual, whole-sale and every category limit. FromJson is the strict entry
 * and throws ArgumentException carrying the joined Validate messages. Both entries and ToJson go
 * through Normalized, which drops unknown category keys and duplicate preset ids. Check then tests
 * one applied discount against these limits and returns null or a message for staff.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Pos.Domain.Catalog;

namespace Pos.Domain.Security;

/// <summary>
/// Et sæts rabatgrænser. Beløb i øre og procent som tal (20 = 20 %).
/// Tom grænse betyder «ingen».
/// </summary>
public sealed class DiscountLimits
{
    /// <summary>
    /// Never makes ToJson write null limits as explicit nulls instead of omitting them; property
    /// names are matched case-sensitively on reading.
    /// </summary>
    private static readonly JsonSerializerOptions Json =
        new() { DefaultIgnoreCondition = JsonIgnoreCondition.Never };

    [JsonPropertyName("manualPercent")] public decimal? ManualPercent { get; set; }

    [JsonPropertyName("manualAmountOre")] public long? ManualAmountOre { get; set; }

    [JsonPropertyName("salePercent")] public decimal? SalePercent { get; set; }

    /// <summary>Kategori-nøgle (<see cref="DiscountCategories"/>) → grænsen for den.</summary>
    [JsonPropertyName("categories")]
    public Dictionary<string, CategoryDiscountLimit> Categories { get; set; } = new();

    /// <summary>De faste rabatter rollen må bruge. Null = alle.</summary>
    [JsonPropertyName("allowedPresetIds")] public List<Guid>? AllowedPresetIds { get; set; }

    /// <summary>Den gamle ene procentgrænse udfoldet til alle rabattyper.</summary>
    public static DiscountLimits FromLegacy(decimal? maxPercent) => new()
    {
        ManualPercent = maxPercent,
        SalePercent = maxPercent,
        Categories = DiscountCategories.All.ToDictionary(
            c => c.Key,
            _ => new CategoryDiscountLimit { Allowed = true, MaxPercent = maxPercent }),
    };

    /// <summary>Grænserne for en rolle. Er der ingen læselige, gælder den gamle grænse.</summary>
    public static DiscountLimits Effective(string? json, decimal? legacyMaxPercent)
    {
        if (!string.IsNullOrWhiteSpace(json))
        {
            try
            {
                // The JSON literal null deserializes to null, which falls through to the legacy
                // limits below.
                var parsed = JsonSerializer.Deserialize<DiscountLimits>(json, Json);
                if (parsed is not null)
                    return parsed.Normalized();
            }
            catch (JsonException)
            {
                // Ulæselige grænser → brug de gamle i stedet for at låse kassen.
            }
        }
        return FromLegacy(legacyMaxPercent);
    }

    /// <summary>
    /// Normalizing first means the stored JSON never carries unknown category keys or repeated
    /// preset ids.
    /// </summary>
    public string ToJson() => JsonSerializer.Serialize(Normalized(), Json);

    /// <summary>Læser og validerer rabatgrænser fra JSON.</summary>
    public static DiscountLimits FromJson(string json)
    {
        DiscountLimits value;
        // A null result becomes an empty instance, which has no limits at all.
        try { value = JsonSerializer.Deserialize<DiscountLimits>(json, Json) ?? new(); }
        catch (JsonException) { throw new ArgumentException("Rabatgrænserne kan ikke læses."); }

        // Validation runs before normalizing, so an unknown category key is rejected here rather
        // than silently dropped.
        var errors = value.Validate();
        if (errors.Count > 0)
            throw new ArgumentException(string.Join(" ", errors));
        return value.Normalized();
    }

    /// <summary>
    /// Uses Danish formatting with at most two decimals, so 12.5 gives "12,5" and 20 gives "20".
    /// </summary>
    private static string P(decimal p) =>
        p.ToString("0.##", System.Globalization.CultureInfo.GetCultureInfo("da-DK"));

    /// <summary>
    /// Null passes, and both bounds are inclusive: 100 is valid, 100.01 is not.
    /// </summary>
    private static bool Bad(decimal? p) => p.HasValue && (p < 0 || p > 100);

    /// <summary>Fejlene i grænserne som tekst.</summary>
    public List<string> Validate()
    {
        var errors = new List<string>();
        if (Bad(ManualPercent))          errors.Add("Manuel rabat skal være mellem 0 og 100 %.");
        if (Bad(SalePercent))            errors.Add("Rabat på hele salget skal være mellem 0 og 100 %.");
        // The pattern is false for null, so a missing amount ceiling is valid.
        if (ManualAmountOre is < 0)      errors.Add("Beløbsgrænsen kan ikke være negativ.");
        foreach (var (key, lim) in Categories)
        {
            // Because of the else, an unknown key gets only the unknown-category message and its
            // percentage is not checked.
            if (!DiscountCategories.IsKnown(key))
                errors.Add($"Ukendt rabatkategori: {key}.");
            else if (Bad(lim.MaxPercent))
                errors.Add($"{DiscountCategories.Label(key)}: grænsen skal være mellem 0 og 100 %.");
        }
        return errors;
    }

    /// <summary>En kopi med kun kendte kategorier og uden dubletter blandt de faste rabatter.</summary>
    public DiscountLimits Normalized() => new()
    {
        ManualPercent = ManualPercent,
        ManualAmountOre = ManualAmountOre,
        SalePercent = SalePercent,
        Categories = Categories
           .Where(kv => DiscountCategories.IsKnown(kv.Key))
           .ToDictionary(kv => kv.Key, kv => new CategoryDiscountLimit { Allowed = kv.Value.Allowed, MaxPercent = kv.Value.MaxPercent }),
        AllowedPresetIds = AllowedPresetIds?.Distinct().ToList(),
    };

    /// <summary>En anvendelse mod grænserne: null = ok, ellers tekst til personalet.
    /// «customer», «campaign», «loyalty», «clipcard» og «claim» begrænses ikke her.</summary>
    public string? Check(string kind, string? category, Guid? presetId, decimal percent, long amountOre)
    {
        // Kinds are matched as exact, case-sensitive strings, and any unlisted kind passes.
        switch (kind)
        {
            case "manual":
                // The comparison is strict, so with a ceiling of 20 a 20 % discount passes and
                // 20.5 % is refused. The percentage is checked before the amount, so only its
                // message is returned when both are exceeded.
                if (ManualPercent is { } mp && percent > mp)
                    return $"Manuel rabat over {P(mp)} %";
                // For example, 5000 øre is shown as 50.00 kr, using the current culture's decimal
                // separator.
                if (ManualAmountOre is { } ma && amountOre > ma)
                    return $"Manuel rabat over {(decimal)ma / 100:0.00} kr";
                return null;
            case "sale":
                return SalePercent is { } sp && percent > sp
                    ? $"Rabat på hele salget over {P(sp)} %"
                    : null;
            case "preset":
                // The whitelist applies only when both a preset id and a list are present.
                if (presetId is { } id && AllowedPresetIds is { } list && !list.Contains(id))
                    return "Den faste rabat er ikke tilladt for rollen";
                // An unrecognised or missing category is checked under the "rabat" key instead.
                var cat = DiscountCategories.IsKnown(category) ? category! : "rabat";
                // A category with no entry in the dictionary has no ceiling.
                if (Categories.TryGetValue(cat, out var lim))
                {
                    if (!lim.Allowed)
                        return $"{DiscountCategories.Label(cat)} er ikke tilladt for rollen";
                    if (lim.MaxPercent is { } mx && percent > mx)
                        return $"{DiscountCategories.Label(cat)} over {P(mx)} %";
                }
                return null;
            case "customer" or "campaign" or "loyalty" or "clipcard" or "claim":
                return null;
            default:
                return null;
        }
    }
}

public sealed class CategoryDiscountLimit
{
    /// <summary>
    /// Allowed defaults to true, so a JSON entry without "allowed" permits the category.
    /// </summary>
    [JsonPropertyName("allowed")] public bool Allowed { get; set; } = true;
    [JsonPropertyName("maxPercent")] public decimal? MaxPercent { get; set; }
}
