/*
 * Defines the four printer role strings, validates them, and maps them to display labels and to
 * the PrinterRole enum.
 */
using System.Linq;
using Pos.Domain.Enums;

namespace Pos.Domain.Entities;

public static class PrinterRoles
{
    public const string Receipt = "receipt";
    public const string Tag = "tag";
    public const string Workshop = "workshop";
    public const string Drawer = "drawer";

    public static readonly string[] All = { Receipt, Tag, Workshop, Drawer };

    public static bool IsValid(string? r) => r != null && All.Contains(r);

    /// <summary>
    /// An unknown role comes back unchanged as its own label.
    /// </summary>
    public static string Label(string r) => r switch
    {
        Receipt => "Kvittering",
        Tag => "Mærke",
        Workshop => "Køkken/værksted (bon)",
        Drawer => "Pengeskuffe",
        _ => r,
    };

    /// <summary>
    /// Drawer, null and any unknown role all map to PrinterRole.Receipt.
    /// </summary>
    public static PrinterRole Legacy(string? role) => role switch
    {
        Tag => PrinterRole.Tag,
        Workshop => PrinterRole.Workshop,
        _ => PrinterRole.Receipt,
    };
}
