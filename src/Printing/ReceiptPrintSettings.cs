using System.Text.Json;
using System.Text.Json.Serialization;
using Pos.Domain.Branches;

namespace Pos.Domain.Printing;

/// <summary>
/// Hur kvittoutskriften efter betalning hanteras.
/// Sparas som JSON under nyckeln <see cref="SettingKey"/>.
///
///   always ⇒ skriver alltid ut kvitto
///   ask    ⇒ frågar i kassan, med frågetiden <see cref="AskSeconds"/>
///   never  ⇒ skriver aldrig ut kvitto
/// </summary>
public sealed class ReceiptPrintSettings
{
    public const string SettingKey = "receipt.print";

    /// <summary>Standard frågetid i sekunder för ask-läget.</summary>
    public const int DefaultAskSeconds = 10;

    /// <summary>Övre gräns för frågetiden i sekunder.</summary>
    public const int MaxAskSeconds = 120;

    [JsonPropertyName("mode")]
    public string Mode { get; set; } = "always";

    [JsonPropertyName("askSeconds")]
    public int AskSeconds { get; set; } = DefaultAskSeconds;

    private static readonly JsonSerializerOptions Json = new();

    /// <summary>
    /// Serializes a corrected copy and leaves this instance as it is, so stored JSON always has a
    /// known mode and a seconds value in 0..120.
    /// </summary>
    public string ToJson() =>
        JsonSerializer.Serialize(new ReceiptPrintSettings
        {
            Mode = ReceiptPrintModes.IsKnown(Mode) ? Mode : "always",
            AskSeconds = Math.Clamp(AskSeconds, 0, MaxAskSeconds),
        }, Json);

    /// <summary>
    /// Läser JSON-blobben försiktigt — ogiltigt/tomt värde ger säker
    /// default (alltid), så att en trasig rad aldrig tystar kvitton.
    /// </summary>
    public static ReceiptPrintSettings FromJsonOrDefault(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return new ReceiptPrintSettings();
        }

        try
        {
            // The literal "null" deserializes to null and falls back to the defaults. Missing
            // properties keep their initial values ("always", 10).
            var settings = JsonSerializer.Deserialize<ReceiptPrintSettings>(json, Json)
                ?? new ReceiptPrintSettings();
            if (!ReceiptPrintModes.IsKnown(settings.Mode))
            {
                settings.Mode = "always";
            }

            // Out-of-range values are pulled to the nearest bound rather than rejected: 500
            // becomes 120 and -5 becomes 0.
            settings.AskSeconds = Math.Clamp(settings.AskSeconds, 0, MaxAskSeconds);
            return settings;
        }
        catch (JsonException)
        {
            // Malformed JSON or a wrong value type, such as askSeconds given as a string, also
            // falls back to always printing.
            return new ReceiptPrintSettings();
        }
    }

    public static bool IsValidJson(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return false;
        }

        try
        {
            var settings = JsonSerializer.Deserialize<ReceiptPrintSettings>(json, Json);
            // Only the mode is checked here. An out-of-range askSeconds still counts as valid
            // because the readers clamp it.
            return settings is not null && ReceiptPrintModes.IsKnown(settings.Mode);
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>
    /// Standardläge per bransch: café, detaljhandel, frisör och
    /// skönhet ⇒ ask, alla andra ⇒ always.
    /// </summary>
    public static string DefaultModeFor(string? branch)
    {
        var b = BranchTypes.Normalize(branch);
        return b switch
        {
            BranchTypes.Cafe or BranchTypes.Detail or BranchTypes.Frisor or BranchTypes.Skonhed => "ask",
            _ => "always",
        };
    }
}
