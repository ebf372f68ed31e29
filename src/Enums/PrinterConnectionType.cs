using System.Text.Json.Serialization;

namespace Pos.Domain.Enums;

/// <summary>How a printer is connected; written to JSON by <see cref="PrinterConnectionTypeJsonConverter"/>.</summary>
[JsonConverter(typeof(PrinterConnectionTypeJsonConverter))]
public enum PrinterConnectionType
{
    Network,
    Usb,
    Serial,
    UsbDirect = 3,
}
