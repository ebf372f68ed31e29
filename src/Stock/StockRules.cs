using Pos.Domain.Enums;

namespace Pos.Domain.Stock;

/// <summary>
/// Rules for stock: which movements a document produces and when a product
/// counts as low. Nothing here touches the database or a screen.
/// </summary>
public static class StockRules
{
    /// <summary>
    /// Highest quantity one line on a stock document can carry.
    /// </summary>
    public const int MaxQuantity = 1_000_000;

    /// <summary>Longest free-text memo stored with a stock document.</summary>
    public const int MaxNote = 500;

    /// <summary>
    /// How much stock a document moves. Negative takes from the register, positive brings
    /// it in; zero writes no movement. Training and voided documents never touch the
    /// stock, and a line the system created itself has no stock to move.
    /// </summary>
    public static int DeltaFor(TransType type, int qty, bool training, bool voided,
        string? lineKind)
    {
        // Any system-created line (lineKind set) moves nothing, whatever its quantity.
        if (training || voided || lineKind != null || qty == 0) return 0;
        // Sales and services take qty off as given, so a negative qty adds stock; returns always
        // add, e.g. qty -2 or 2 both give +2.
        return type switch
        {
            TransType.Sales or TransType.Services => -qty,
            TransType.ReturnProducts => Math.Abs(qty),
            _ => 0,
        };
    }

    /// <summary>
    /// A product counts as low when what is in the register is at or below the reorder
    /// level (zero when none is set).
    /// </summary>
    public static bool IsLow(int quantity, int? reorderLevel) =>
        quantity <= (reorderLevel ?? 0);
}
