/*
 * Names the two printer scopes. Network printers get shop scope, and any other connection type
 * gets register scope.
 */
using Pos.Domain.Enums;

namespace Pos.Domain.Entities;

public static class PrinterScopes
{
    public const string Shop = "shop";
    public const string Register = "register";

    public static bool IsValid(string? s) => s == Shop || s == Register;

    public static string For(PrinterConnectionType type) =>
        type == PrinterConnectionType.Network ? Shop : Register;

    /// <summary>
    /// Anything but Register, null included, gets the shop label.
    /// </summary>
    public static string Label(string? s) =>
        s == Register ? "Lokal (én kasse)" : "Netværk (delt i butikken)";
}
