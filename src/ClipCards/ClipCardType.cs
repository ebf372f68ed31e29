using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.ClipCards;

/// <summary>
/// A card type: a number of uses (eg 10 clips) at a fixed price,
/// for groups and/or a hand-picked list of items. Stored as a JSON list in the
/// <c>clipcards.types</c> setting.
/// </summary>
public sealed class ClipCardType
{
    [JsonPropertyName("id")] public Guid Id { get; set; }
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("uses")] public int Uses { get; set; } = 10;
    /// <summary>Groups this card covers.</summary>
    [JsonPropertyName("groupIds")] public List<Guid> GroupIds { get; set; } = new();
    /// <summary>Hand-picked items this card covers (in addition to the groups).</summary>
    [JsonPropertyName("itemIds")] public List<Guid> ItemIds { get; set; } = new();
    [JsonPropertyName("price")] public decimal Price { get; set; }
    /// <summary>The item this card type is sold as, if any.</summary>
    [JsonPropertyName("itemId")] public Guid? ItemId { get; set; }
    /// <summary>Highest value per clip, or null for no cap.</summary>
    [JsonPropertyName("maxValue")] public decimal? MaxValue { get; set; }
    /// <summary>Months until a sold card expires, or null when it never expires.</summary>
    [JsonPropertyName("expiryMonths")] public int? ExpiryMonths { get; set; }
    [JsonPropertyName("vatRate")] public int VatRate { get; set; } = 25;
    [JsonPropertyName("active")] public bool Active { get; set; } = true;

    public long PriceOre => Money.FromDecimal(Price);

    public long? MaxValueOre => MaxValue is { } max ? Money.FromDecimal(max) : null;

    /// <summary>True when the item or its group is covered by this card type.</summary>
    public bool Covers(Guid? itemId, Guid? groupId) =>
        (itemId is { } item && ItemIds.Contains(item))
        || (groupId is { } group && GroupIds.Contains(group));
}

/// <summary>
/// <c>ClipCardTypes</c> is the editor-configured catalogue of clip card types
/// (<c>clipcards.types</c>). Names are unique, and a type must cover something.
/// </summary>
public static class ClipCardTypes
{
    /// <summary>Setting key: a JSON list of <see cref="ClipCardType"/>.</summary>
    public const string SettingKey = "clipcards.types";

    /// <summary>Sanity cap on how many card types make sense in one till.</summary>
    public const int MaxTypes = 30;

    /// <summary>Upper bound on uses per card (keeps the editor sane).</summary>
    public const int MaxUses = 100;

    /// <summary>Name of the admin group clip cards live under.</summary>
    public const string GroupName = "Klippekort";

    /// <summary>Prefix for the auto-created SKU of each card type's Item.</summary>
    public const string SkuPrefix = "KLIPPEKORT-";

    /// <summary>
    /// Reads match property names regardless of case, so JSON edited by hand with different casing
    /// still loads; writes use the JsonPropertyName names.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// The sequence is turned into a list first, so it is enumerated only once before serializing.
    /// </summary>
    public static string ToJson(IEnumerable<ClipCardType> types) =>
        JsonSerializer.Serialize(types.ToList(), Json);

    /// <summary>The saved types, or none when the value is missing, empty, or broken.</summary>
    public static List<ClipCardType> FromJsonOrEmpty(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new();
        try
        {
            var list = JsonSerializer.Deserialize<List<ClipCardType>>(json, Json) ?? new();
            // A null entry in the list is dropped like a type without an id.
            list.RemoveAll(t => t is null);
            foreach (var t in list)
            {
                // An explicit JSON null replaces the property initializers, so these are reset so
                // that Covers and Validate never meet a null list or name.
                t.GroupIds ??= new();
                t.ItemIds ??= new();
                t.Name ??= "";
            }
            // A type saved without an "id" deserializes as Guid.Empty and is dropped here, so
            // every type returned has an id.
            return list.Where(t => t.Id != Guid.Empty).ToList();
        }
        catch (JsonException) { return new(); }
    }

    /// <summary>True when <paramref name="json"/> (if non-blank) would load as types.</summary>
    public static bool IsValidJson(string? json)
    {
        // Blank counts as valid because FromJsonOrEmpty loads it as an empty list.
        if (string.IsNullOrWhiteSpace(json)) return true;
        try { JsonSerializer.Deserialize<List<ClipCardType>>(json, Json); return true; }
        catch (JsonException) { return false; }
    }

    /// <summary>Validation messages for an edited list (empty list = good).</summary>
    public static List<string> Validate(IReadOnlyList<ClipCardType> types)
    {
        var errors = new List<string>();
        // Going over the cap does not stop the loop, so every per-type message is still collected
        // in one pass.
        if (types.Count > MaxTypes) errors.Add($"Højst {MaxTypes} klippekort-typer.");
        foreach (var t in types)
        {
            // Label used in messages; a blank name shows as "(uden navn)" instead of an empty
            // string.
            var who = string.IsNullOrWhiteSpace(t.Name) ? "(uden navn)" : t.Name.Trim();
            if (string.IsNullOrWhiteSpace(t.Name)) errors.Add("En klippekort-type mangler et navn.");
            else if (t.Name.Trim().Length > 40) errors.Add($"{who}: navnet må højst være 40 tegn.");
            // The accepted price range is above 0 up to 100,000 inclusive. For example, 0 and
            // 100,000.01 are rejected, and 100,000 passes.
            if (t.Price <= 0 || t.Price > 100_000) errors.Add($"{who}: prisen skal være over 0 kr.");
            if (t.Uses < 1 || t.Uses > MaxUses) errors.Add($"{who}: antal klip skal være mellem 1 og {MaxUses}.");
            if (t.GroupIds.Count == 0 && t.ItemIds.Count == 0)
                errors.Add($"{who}: vælg de grupper eller varer, kortet gælder til.");
            if (t.MaxValue is { } max && (max <= 0 || max > 100_000))
                errors.Add($"{who}: højeste værdi pr. klip skal være over 0 kr (eller tom).");
            // Null means the card never expires; otherwise the value must be between 1 and 120
            // months inclusive.
            if (t.ExpiryMonths is { } months && (months < 1 || months > 120))
                errors.Add($"{who}: udløb skal være mellem 1 og 120 måneder (eller tomt = udløber ikke).");
            // Only the rates 0 and 25 are accepted.
            if (t.VatRate is not (0 or 25))
                errors.Add($"{who}: momssatsen skal være 25 % eller 0 %.");
        }
        // Names are trimmed and compared without case under the current culture, so "Kaffe" and "
        // kaffe " count as duplicates. Blank names are left out here because the loop above
        // already reported them.
        var dupes = types.Where(t => !string.IsNullOrWhiteSpace(t.Name))
                         .GroupBy(t => t.Name.Trim(), StringComparer.CurrentCultureIgnoreCase)
                         .Where(g => g.Count() > 1);
        foreach (var d in dupes) errors.Add($"Navnet {d.Key} bruges af flere klippekort-typer.");
        return errors;
    }
}
