namespace Pos.Domain.Branches;

/// <summary>A branch type: its key, label, default features, wording and starter catalog.</summary>
public sealed class BranchProfile(
    string key,
    string label,
    IReadOnlyList<string> features,
    IReadOnlyDictionary<string, string> translations,
    IReadOnlyList<StarterMajorGroup> catalog)
{
    public string Key { get; } = key;
    public string Label { get; } = label;
    public IReadOnlyList<string> Features { get; } = features;
    /// <summary>The type's words, keyed by slot (order, intake, pickup, tag, item, subject).</summary>
    public IReadOnlyDictionary<string, string> Translations { get; } = translations;
    public IReadOnlyList<StarterMajorGroup> Catalog { get; } = catalog;
}
