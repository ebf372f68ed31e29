namespace Pos.Domain.Stock;

/// <summary>
/// Reasons an operator can pick when adjusting stock. Free text is also allowed.
/// </summary>
public static class StockReasons
{
    /// <summary>
    /// Keys are stored with the adjustment; free text shares the same field, so IsKnown tells them
    /// apart.
    /// </summary>
    public const string Shrinkage = "svind";
    public const string Damaged = "beskadiget";
    public const string Internal = "intern";
    public const string Other = "andet";

    public static readonly (string Key, string Label)[] All =
    [
        (Shrinkage, "Svind"),
        (Damaged, "Beskadiget eller udløbet"),
        (Internal, "Intern brug (back-bar)"),
        (Other, "Andet"),
    ];

    public static bool IsKnown(string? r) => r != null && All.Any(x => x.Key == r);
    /// <summary>
    /// A free-text reason has no entry, so the tuple default has a null Label and the reason itself
    /// is shown; null gives "".
    /// </summary>
    public static string Label(string? r) => All.FirstOrDefault(x => x.Key == r).Label ?? r ?? "";
}
