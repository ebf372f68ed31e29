using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;

namespace Pos.Domain.Entities;

/// <summary>
/// Shared tombstone pattern for the soft-deleted catalog entities: rows are marked deleted
/// instead of removed, and can be restored.
/// </summary>
public abstract class CatalogEntity : SyncEntity
{
    public DateTime? DeletedAt { get; set; }
    public string? DeletedBy { get; set; }
    /// <summary>The batch the delete was made in. Null = not deleted.</summary>
    public Guid? DeleteBatchId { get; set; }

    /// <summary>
    /// All four marks are set together so a batch undo can find every row it deleted by
    /// DeleteBatchId.
    /// </summary>
    public void MarkDeleted(DateTime at, string by, Guid batchId)
    {
        IsDeleted = true;
        DeletedAt = at;
        DeletedBy = by;
        DeleteBatchId = batchId;
    }

    /// <summary>A restore clears the marks too, so a once-deleted row is indistinguishable from one that never was.</summary>
    public void MarkRestored()
    {
        IsDeleted = false;
        DeletedAt = null;
        DeletedBy = null;
        DeleteBatchId = null;
    }
}

public class MajorGroup : CatalogEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string Name { get; set; } = "";
    public int SortOrder { get; set; }
    public List<Group> Groups { get; set; } = new();
}

public class Group : CatalogEntity
{
    public Guid Id { get; set; }
    public Guid MajorGroupId { get; set; }
    public MajorGroup MajorGroup { get; set; } = null!;
    public string Name { get; set; } = "";
    public int SortOrder { get; set; }
    /// <summary>The sort order a group's item list is shown in.</summary>
    public Enums.ItemSortMode SortMode { get; set; }
    /// <summary>When the group was deactivated. &lt;c&gt;null&lt;/c&gt; = active.</summary>
    public DateTime? DeactivatedAt { get; set; }
    /// <summary>Group-level no-discount marking.</summary>
    public bool NoDiscount { get; set; }
    /// <summary>Group-level price-change default; null = not set.</summary>
    public bool? AllowPriceChangeDefault { get; set; }
    /// <summary>Group's account number — fallback when the item hasn't got one of its own.</summary>
    public string? AccountNumber { get; set; }
    public List<Item> Items { get; set; } = new();

    /// <summary>Active while not deactivated; deactivating keeps an existing deactivation time.</summary>
    [NotMapped]
    public bool IsActive
    {
        get => DeactivatedAt is null;
        // Setting false on an already inactive group keeps the first deactivation time instead of
        // resetting it to now.
        set => DeactivatedAt = value ? null : DeactivatedAt ?? DateTime.UtcNow;
    }
}

/// <summary>Validation of bookkeeping account numbers: digits only.</summary>
public static class AccountNumbers
{
    /// <summary>
    /// Blank input normalizes to null, meaning no account; only non-empty values are checked
    /// against this length.
    /// </summary>
    public const int MaxLength = 20;

    public static string? Normalize(string? value)
    {
        var trimmed = value?.Trim();
        if (string.IsNullOrEmpty(trimmed))
            return null;
        // char.IsAsciiDigit rejects non-ASCII digits such as Arabic-Indic numerals, which
        // char.IsDigit would accept.
        if (trimmed.Length > MaxLength || !trimmed.All(char.IsAsciiDigit))
            throw new ArgumentException($"Bogføringskontoen må kun indeholde cifre (højst {MaxLength}).");
        return trimmed;
    }

    public static bool IsValid(string? value)
    {
        // Wraps Normalize so both paths share one rule; null and blank count as valid because they
        // normalize to null.
        try
        {
            Normalize(value);
            return true;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }
}

public static class CatalogSorting
{
    /// <summary>Case-insensitive Danish ordering of names.</summary>
    public static readonly StringComparer Danish =
        StringComparer.Create(CultureInfo.GetCultureInfo("da-DK"), CompareOptions.IgnoreCase);
}

/// <summary>Print rules of an item: receipt, tags per piece and extra workshop print.</summary>
public class PrintRules
{
    /// <summary>
    /// Validate rejects values outside 0..10.
    /// </summary>
    public const int MaxTagsPerPiece = 10;

    public bool PrintReceipt { get; set; } = true;
    public bool PrintTag { get; set; }
    public int TagsPerPiece { get; set; }
    public bool ExtraWorkshopPrint { get; set; }
    public string? TagText { get; set; }

    /// <summary>Forces the receipt on and checks the tag count.</summary>
    public void Validate()
    {
        // The receipt can't be switched off; any stored false becomes true on validation.
        PrintReceipt = true;
        if (TagsPerPiece < 0 || TagsPerPiece > MaxTagsPerPiece)
            throw new ArgumentOutOfRangeException(nameof(TagsPerPiece), $"TagsPerPiece must be 0..{MaxTagsPerPiece}.");
    }
}

public class Item : CatalogEntity
{
    public Guid Id { get; set; }
    public Guid GroupId { get; set; }
    public Group Group { get; set; } = null!;
    public string Name { get; set; } = "";
    public string Sku { get; set; } = "";
    public long PriceOre { get; set; }
    public int SortOrder { get; set; }
    /// <summary>25 or 0.</summary>
    public int VatRate { get; set; } = 25;
    /// <summary>The price is entered at the register every time.</summary>
    public bool OpenPrice { get; set; }
    /// <summary>Item-level no-discount marking.</summary>
    public bool NoDiscount { get; set; }
    /// <summary>Whether the price may be changed at the register.</summary>
    public bool AllowPriceChange { get; set; }
    /// <summary>Item's own account number.</summary>
    public string? AccountNumber { get; set; }
    /// <summary>Scanner code, see <see cref="Barcodes"/>.</summary>
    public string? Barcode { get; set; }
    /// <summary>May serve as an option on other items.</summary>
    public bool UsableAsOption { get; set; }
    /// <summary>Used only as an option.</summary>
    public bool OptionOnly { get; set; }
    /// <summary>Attached option groups.</summary>
    public List<Guid> OptionGroupIds { get; set; } = new();
    /// <summary>Options suppressed for this item only.</summary>
    public List<Guid> HiddenOptionIds { get; set; } = new();
    /// <summary>The item applies to every shop of the tenant.</summary>
    public bool AppliesToAllShops { get; set; } = true;
    /// <summary>
    /// The shops the item applies to when <see cref="AppliesToAllShops"/> = false.
    /// </summary>
    public List<Guid> ShopIds { get; set; } = new();
    public bool IsActive { get; set; } = true;
    /// <summary>
    /// When true, the group's AccountNumber applies in place of the item's own.
    /// </summary>
    public bool AccountFromGroup { get; set; } = true;
    public PrintRules PrintRules { get; set; } = new();

    /// <summary>
    /// An item limited to shops but with an empty ShopIds list applies to no shop.
    /// </summary>
    public bool AppliesToShop(Guid shopId) => AppliesToAllShops || ShopIds.Contains(shopId);

    /// <summary>VAT rates an item may sell at.</summary>
    public static readonly int[] AllowedVatRates = { 25, 0 };
}

/// <summary>
/// Named option group: a set of items offered as options on the items it is attached to.
/// </summary>
public class OptionGroup : CatalogEntity
{
    public const int MaxNameLength = 60;

    public const int MaxItems = 60;

    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string Name { get; set; } = "";
    /// <summary>Multi-choice or single-choice.</summary>
    public OptionSelection Selection { get; set; } = OptionSelection.Multiple;
    /// <summary>Whether an option of this group must be picked.</summary>
    public bool Required { get; set; }
    /// <summary>Where the group sits under the item.</summary>
    public int SortOrder { get; set; }
    /// <summary>The option items in the group.</summary>
    public List<Guid> ItemIds { get; set; } = new();
}

/// <summary>
/// JSON storage of guid lists.
/// </summary>
public static class GuidListJson
{
    /// <summary>
    /// A null list is written as "[]", so Read always gets valid JSON back.
    /// </summary>
    public static string Write(List<Guid> ids) => System.Text.Json.JsonSerializer.Serialize(ids ?? new List<Guid>());

    /// <summary>Empty or malformed JSON reads as an empty list.</summary>
    public static List<Guid> Read(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return new List<Guid>();
        try
        {
            // A literal "null" in the JSON deserializes to null and is turned into an empty list.
            return System.Text.Json.JsonSerializer.Deserialize<List<Guid>>(json) ?? new List<Guid>();
        }
        catch (System.Text.Json.JsonException)
        {
            return new List<Guid>();
        }
    }

    /// <summary>Element-wise equality; null counts as empty.</summary>
    public static bool Same(List<Guid>? a, List<Guid>? b) =>
        (a ?? new List<Guid>()).SequenceEqual(b ?? new List<Guid>());

    /// <summary>Content hash for version comparison.</summary>
    public static int Hash(List<Guid> v) => (v ?? new List<Guid>()).Aggregate(0, (h, g) => HashCode.Combine(h, g));
}

/// <summary>Validation of scanner codes: letters, digits and - . _ / +.</summary>
public static class Barcodes
{
    public const int MaxLength = 48;

    public static string? Normalize(string? value)
    {
        var trimmed = value?.Trim();
        if (string.IsNullOrEmpty(trimmed))
            return null;
        if (trimmed.Length > MaxLength || !trimmed.All(IsAllowed))
            throw new ArgumentException($"Stregkoden må kun indeholde bogstaver, tal og - . _ / + (højst {MaxLength} tegn).");
        return trimmed;
    }

    public static bool IsValid(string? value)
    {
        try
        {
            Normalize(value);
            return true;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    /// <summary>
    /// Only ASCII letters and digits pass, so letters like æ, ø and å are rejected.
    /// </summary>
    private static bool IsAllowed(char c) =>
        char.IsAsciiLetterOrDigit(c) || c is '+' or '-' or '.' or '/' or '_';

    /// <summary>Case-insensitive comparison of trimmed codes; null never matches.</summary>
    public static bool Same(string? a, string? b) =>
        a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
}

/// <summary>An option group together with the option items it offers.</summary>
public sealed record ResolvedOptionGroup(OptionGroup Group, IReadOnlyList<Item> Options);

public static class OptionResolver
{
    /// <summary>
    /// The item's attached, non-deleted option groups in sort order, each with its usable,
    /// active, non-hidden options; groups left without options are dropped.
    /// </summary>
    public static List<ResolvedOptionGroup> Resolve(Item item, IEnumerable<OptionGroup> groups, IReadOnlyDictionary<Guid, Item> items)
    {
        // Sets give constant-time lookups inside the per-option filter below.
        var attached = item.OptionGroupIds.ToHashSet();
        var hidden = item.HiddenOptionIds.ToHashSet();
        var result = new List<ResolvedOptionGroup>();
        // Equal sort orders fall back to the Danish name order so the result is stable.
        foreach (var group in groups
                     .Where(g => attached.Contains(g.Id) && !g.IsDeleted)
                     .OrderBy(g => g.SortOrder)
                     .ThenBy(g => g.Name, CatalogSorting.Danish))
        {
            // Duplicate ids in a group count once; the item never appears as its own option; ids
            // missing from the dictionary are skipped.
            var options = group.ItemIds
                .Distinct()
                .Where(id => id != item.Id && !hidden.Contains(id))
                .Select(id => items.TryGetValue(id, out var option) ? option : null)
                .Where(i => i != null && !i.IsDeleted && i.IsActive && i.UsableAsOption)
                .Cast<Item>()
                .ToList();
            if (options.Count > 0)
                result.Add(new ResolvedOptionGroup(group, options));
        }
        return result;
    }
}

public static class TagCalculator
{
    /// <summary>
    /// Zero quantity gives zero tags; a negative quantity throws even when tags are off.
    /// </summary>
    public static int TagsFor(PrintRules rules, int qty)
    {
        if (qty < 0)
            throw new ArgumentOutOfRangeException(nameof(qty));
        if (!rules.PrintTag)
            return 0;
        // E.g. 3 tags per piece times 4 pieces prints 12 tags.
        return rules.TagsPerPiece * qty;
    }

    public static int TagsFor(Item item, int qty) => TagsFor(item.PrintRules, qty);
}
