namespace Pos.Domain.Printing;

/// <summary>The receipt printing modes: always, ask and never.</summary>
public static class ReceiptPrintModes
{
    public static bool IsKnown(string? mode) => mode is "always" or "ask" or "never";
}
