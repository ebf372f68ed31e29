using Pos.Domain.Enums;

namespace Pos.Domain.Printing;

/// <summary>How to read a printer's "address" once it's a device rather than an endpoint.</summary>
public static class PrinterAddress
{
    /// <summary>
    /// Windows' device-path prefix, as in <c>\\.\COM1</c>; it is stripped before the port is read.
    /// </summary>
    const string ComPrefix = @"\\.\";

    /// <summary>Prefix of the stored address of a direct USB printer.</summary>
    public const string UsbPrintPrefix = "usbprint:";

    /// <summary>The baud rate used when a serial printer has none stored.</summary>
    public const int DefaultBaud = 115200;

    /// <summary>A printer driven directly over serial or USB.</summary>
    public static bool IsDirect(PrinterConnectionType t) =>
        t is PrinterConnectionType.Serial or PrinterConnectionType.UsbDirect;

    /// <summary>
    /// Returns the canonical "COMn" form for n from 1 to 999, or null for anything else. For
    /// example, @"\\.\com07" becomes "COM7", while "COM0", "COM1000", "COM+1" and "COM 1" all give
    /// null, since NumberStyles.None allows no sign or spaces. A null host reads as empty and gives
    /// null.
    /// </summary>
    public static string? NormalizeComPort(string host)
    {
        // Trimming happens before the prefix check, so surrounding spaces around the device path
        // are accepted.
        var h = (host ?? "").Trim();
        if (h.StartsWith(ComPrefix, StringComparison.Ordinal)) h = h[ComPrefix.Length..];
        // Requiring at least four characters makes sure a digit follows "COM". A bare "COM"
        // therefore fails here before any parsing.
        if (h.Length < 4 || !h.StartsWith("COM", StringComparison.OrdinalIgnoreCase)) return null;
        return int.TryParse(h[3..], System.Globalization.NumberStyles.None,
                   System.Globalization.CultureInfo.InvariantCulture, out var n) && n > 0 && n < 1_000
            ? "COM" + n.ToString(System.Globalization.CultureInfo.InvariantCulture)
            : null;
    }

    /// <summary>The address we store for a direct USB printer: vendor and product id, plus the serial
    /// number when one is known.</summary>
    public static string FormatUsbPrint(ushort vid, ushort pid, string? serial = null) =>
        UsbPrintPrefix + vid.ToString("x4", System.Globalization.CultureInfo.InvariantCulture)
        + ":" + pid.ToString("x4", System.Globalization.CultureInfo.InvariantCulture)
        // Optional, so an address without a serial still parses.
        + (string.IsNullOrWhiteSpace(serial) ? "" : ":" + serial.Trim());

    /// <summary>Reads an address made by <see cref="FormatUsbPrint"/>; the serial is null when absent.</summary>
    public static bool TryParseUsbPrint(string? host, out ushort vid, out ushort pid, out string? serial)
    {
        // Out parameters must be set on every path, including the early false returns.
        vid = pid = 0;
        serial = null;
        var h = (host ?? "").Trim();
        // The prefix is matched ignoring case, so "USBPRINT:" parses too, even though
        // FormatUsbPrint always writes lower case.
        if (!h.StartsWith(UsbPrintPrefix, StringComparison.OrdinalIgnoreCase)) return false;
        // The limit of 3 keeps a serial that contains colons in one piece. For example,
        // "usbprint:04b8:0202:A:B" gives the serial "A:B".
        var rest = h[UsbPrintPrefix.Length..].Split(':', 3);
        // The ids are read as hex with no 0x prefix, each up to ffff. Anything larger, or a
        // non-hex part, fails the parse.
        if (rest.Length < 2 || !ushort.TryParse(rest[0], System.Globalization.NumberStyles.HexNumber,
                System.Globalization.CultureInfo.InvariantCulture, out vid)
            || !ushort.TryParse(rest[1], System.Globalization.NumberStyles.HexNumber,
                System.Globalization.CultureInfo.InvariantCulture, out pid))
        {
            // The vid parse may have succeeded before the pid parse failed, so both are reset to
            // keep the failed result at 0:0.
            vid = pid = 0;
            return false;
        }
        // A trailing colon with nothing after it gives a null serial, the same as having no third
        // part.
        serial = rest.Length == 3 && rest[2].Length > 0 ? rest[2] : null;
        return true;
    }

    /// <summary>VID:PID for display; any other address comes back as it is ("" for null).</summary>
    public static string VidPid(string? host) =>
        TryParseUsbPrint(host, out var vid, out var pid, out _) ? $"{vid:X4}:{pid:X4}" : host ?? "";

    /// <summary>One line for back office tables and audit rows that can't carry the enum's name.</summary>
    public static string Describe(PrinterConnectionType type, string? host, int? port) => type switch
    {
        PrinterConnectionType.Network => $"{host}:{port ?? 9100}",
        PrinterConnectionType.Serial => (NormalizeComPort(host) ?? host) + " · " + (port is > 0 ? port.Value : DefaultBaud).ToString(System.Globalization.CultureInfo.InvariantCulture),
        PrinterConnectionType.UsbDirect => "USB direkte · " + VidPid(host),
        _ => host ?? "",
    };

    /// <summary>Common COM-port baud rates for the backoffice dropdown.</summary>
    public static readonly IReadOnlyList<int> BaudRates = [9600, 19200, 38400, 57600, 115200];
}
