namespace Pos.Domain.Stock;

/// <summary>
/// Status of a stock take, as the app shows it.
/// </summary>
public static class StockCountStatuses
{
    /// <summary>
    /// Stored status keys; Label shows an unknown status as its raw value.
    /// </summary>
    public const string Open = "open";
    public const string Posted = "posted";
    public const string Cancelled = "cancelled";

    public static string Label(string s) => s switch
    {
        Open => "I gang",
        Posted => "Bogført",
        Cancelled => "Annulleret",
        _ => s,
    };
}
