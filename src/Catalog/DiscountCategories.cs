namespace Pos.Domain.Catalog;

/// <summary>The discount categories a discount is limited and reported under.</summary>
public static class DiscountCategories
{
    /// <summary>Key and Danish label of each category; "rabat" is the fallback category.</summary>
    public static readonly IReadOnlyList<(string Key, string Label)> All =
    [
        ("rabat", "Rabat"),
    ];

    public static bool IsKnown(string? key) => key is not null && All.Any(c => c.Key == key);

    /// <summary>The category's label, or the key itself when it is unknown.</summary>
    public static string Label(string key) => All.FirstOrDefault(c => c.Key == key).Label ?? key;
}
