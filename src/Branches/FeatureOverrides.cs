using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Branches;

/// <summary>
/// A tenant's deviation from its branch type's default features.
/// </summary>
public sealed class FeatureOverrides
{
    /// <summary>
    /// This is the settings key the JSON form of these overrides is stored under.
    /// </summary>
    public const string SettingKey = "company.features";

    [JsonPropertyName("on")] public List<string> On { get; set; } = new();
    [JsonPropertyName("off")] public List<string> Off { get; set; } = new();

    private static readonly JsonSerializerOptions Json = new();

    /// <summary>
    /// Unknown keys are dropped, and both lists are deduplicated and sorted ordinally. Equal sets
    /// therefore always serialise to identical text, for example ["b","a","a"] becomes ["a","b"].
    /// </summary>
    public string ToJson() => JsonSerializer.Serialize(new FeatureOverrides
    {
        On = On.Where(Features.IsKnown).Distinct().Order(StringComparer.Ordinal).ToList(),
        Off = Off.Where(Features.IsKnown).Distinct().Order(StringComparer.Ordinal).ToList(),
    }, Json);

    /// <summary>Tolerant read: no stored or unreadable value is no deviation.</summary>
    public static FeatureOverrides FromJsonOrEmpty(string? json)
    {
        // A null, empty or blank value means no deviation; it is not an error.
        if (string.IsNullOrWhiteSpace(json)) return new();
        try { return JsonSerializer.Deserialize<FeatureOverrides>(json!, Json) ?? new(); }
        catch (JsonException) { return new(); }
    }

    /// <summary>Strict parse: malformed input or a key this build does not know is an error,
    /// so an unknown feature rejects a write instead of vanishing from it.</summary>
    public static FeatureOverrides FromJson(string? json)
    {
        FeatureOverrides f;
        // Null input throws ArgumentNullException, not ArgumentException. The JSON literal null
        // yields empty overrides.
        try { f = JsonSerializer.Deserialize<FeatureOverrides>(json!, Json) ?? new(); }
        catch (JsonException) { throw new ArgumentException("Funktionerne kan ikke læses."); }

        // Only the first unknown key is reported, so the error message names a single feature.
        var unknown = f.On.Concat(f.Off).FirstOrDefault(x => !Features.IsKnown(x));
        if (unknown is not null)
            throw new ArgumentException($"Ukendt funktion: {unknown}.");
        return f;
    }

    /// <summary>The tenant's feature set with booking available: the branch type's defaults,
    /// modified by its overrides, in the canonical feature order.</summary>
    public static List<string> Effective(string? branch, FeatureOverrides? overrides)
        => Effective(branch, overrides, booking: true);

    /// <summary>The tenant's feature set: the branch type's defaults, modified by its overrides,
    /// limited to the features available for <paramref name="booking"/>, in canonical order.</summary>
    public static List<string> Effective(string? branch, FeatureOverrides? overrides, bool booking)
    {
        // A HashSet drops duplicates. The final order comes from AvailableFor, not from this set.
        var set = new HashSet<string>(BranchTypes.DefaultFeatures(branch, booking));
        if (overrides is not null)
        {
            // Forcing a feature on adds only known keys. Removing one needs no filter, because an
            // unknown key in Off matches nothing.
            set.UnionWith(overrides.On.Where(Features.IsKnown));
            // Off is applied after On, so a feature listed in both ends up off.
            set.ExceptWith(overrides.Off);
        }
        // Filtering through AvailableFor removes any feature that is unavailable for this booking
        // mode, even if it was forced on.
        return Features.AvailableFor(booking).Where(set.Contains).ToList();
    }
}
