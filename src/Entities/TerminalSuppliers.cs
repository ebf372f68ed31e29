namespace Pos.Domain.Entities;

/// <summary>
/// Convenience helpers for reading TerminalDevice.Supplier as a
/// human-readable label. Keeps the switch-expression out of endpoint code so routes stay
/// thin as more suppliers are added later.
/// </summary>
public static class TerminalSuppliers
{
    /// <summary>Known terminal suppliers and their display label. Sunmi can't be picked in the
    /// backoffice (it stays listed so existing devices that already declared it still show the
    /// right name).</summary>
    public static readonly (TerminalSupplier Value, string Label, bool Available)[] All =
    {
        (TerminalSupplier.Verifone, "Verifone", true),
        (TerminalSupplier.S5, "S5 (PAX)", true),
        (TerminalSupplier.Sunmi, "Sunmi", false),
    };

    /// <summary>Human-readable label; the enum name verbatim for a value not in <see cref="All"/>.</summary>
    public static string Label(TerminalSupplier s) => All.FirstOrDefault(x => x.Value == s).Label ?? s.ToString();

    /// <summary>Can this supplier be chosen right now?</summary>
    public static bool IsAvailable(TerminalSupplier s) => All.Any(x => x.Value == s && x.Available);

    public const string S5DefaultAppPackage = "com.s5.unifiedapi";

    public const int S5DefaultPort = 8080;

    /// <summary>The supplier a flavor's first token names (Verifone_Production → Verifone), or
    /// null when it names none.</summary>
    public static TerminalSupplier? FromFlavor(string? flavor) => flavor?.Trim().Split('_')[0].ToLowerInvariant() switch
    {
        "verifone" => TerminalSupplier.Verifone,
        "s5" => TerminalSupplier.S5,
        _ => null,
    };

    /// <summary>The supplier, or what its flavor says when it isn't set yet.</summary>
    public static TerminalSupplier Effective(TerminalDevice t) => t.Supplier ?? FromFlavor(t.AppFlavor) ?? default;

    /// <summary>A device that declares one supplier while its flavor says another is a
    /// terminal that was swapped or configured wrong — and would take the payment path that
    /// belongs to neither. Surfaced, never silently fixed.</summary>
    public static string? Mismatch(TerminalDevice t) =>
        t.Supplier is { } s && FromFlavor(t.AppFlavor) is { } f && f != s
            ? $"Terminalen er en {Label(f)}, men står som {Label(s)}"
            : null;
}
