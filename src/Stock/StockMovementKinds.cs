namespace Pos.Domain.Stock;

/// <summary>
/// Why the stock level changed. The delta is signed from the perspective of the
/// vare: a sale removes stock, a receipt adds it.
/// </summary>
public static class StockMovementKinds
{
    /// <summary>
    /// These keys are stored values; renaming one orphans existing movements, since Label falls
    /// back to the raw key.
    /// </summary>
    public const string Sale = "sale";
    public const string Return = "return";
    public const string Receipt = "receipt";
    public const string Adjustment = "adjust";
    public const string Count = "count";

    /// <summary>
    /// An unknown kind is shown as its raw key rather than failing.
    /// </summary>
    public static string Label(string kind) => kind switch
    {
        Sale => "Salg",
        Return => "Retur",
        Receipt => "Varemodtagelse",
        Adjustment => "Regulering",
        Count => "Optælling",
        _ => kind,
    };
}
