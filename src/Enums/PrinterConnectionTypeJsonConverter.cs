/*
 * Lets System.Text.Json read a PrinterConnectionType from a JSON number, a numeric string or a
 * case-insensitive name, and write it back.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Enums;

/// <summary>
/// Reads <see cref="PrinterConnectionType"/> from a name or a number; writes the name for values 0–2, otherwise the number.
/// </summary>
public sealed class PrinterConnectionTypeJsonConverter : JsonConverter<PrinterConnectionType>
{
    public override PrinterConnectionType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A number that does not fit in Int32 is neither this case nor a string, so it reaches the
        // exception at the end.
        if (reader.TokenType == JsonTokenType.Number && reader.TryGetInt32(out int i))
            return (PrinterConnectionType)i;
        if (reader.TokenType == JsonTokenType.String)
        {
            string s = reader.GetString()!;
            // Numeric strings such as "3" are cast directly, with no check that the value is a
            // declared member.
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                return (PrinterConnectionType)n;
            // An unrecognised name falls back to Usb instead of failing.
            return Enum.TryParse(s, true, out PrinterConnectionType v) ? v : PrinterConnectionType.Usb;
        }
        // Null, booleans, arrays and objects end here.
        throw new JsonException("PrinterConnectionType: expected a name or a number");
    }

    public override void Write(Utf8JsonWriter writer, PrinterConnectionType value, JsonSerializerOptions options)
    {
        // Values outside 0–2 are written as numbers, which Read accepts back through its number
        // branch.
        if ((int)value is >= 0 and <= 2) writer.WriteStringValue(value.ToString());
        else writer.WriteNumberValue((int)value);
    }
}
