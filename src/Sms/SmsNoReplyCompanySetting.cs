using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Sms;

/// <summary>
/// Stored as a JSON company setting (key sms.noreply). No row, a blank row or an
/// unreadable value means the default.
/// </summary>
public sealed class SmsNoReplyCompanySetting
{
    /// <summary>
    /// A missing, blank or unreadable value yields Mode's default value.
    /// </summary>
    public const string SettingKey = "sms.noreply";
    private static readonly JsonSerializerOptions Json = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    [JsonPropertyName("mode")]
    public SmsNoReplyMode Mode { get; set; }

    // The merchant's own line. Kept while the mode is not Own, so switching back keeps it.
    [JsonPropertyName("text")]
    public string? Text { get; set; }

    public string ToJson() => JsonSerializer.Serialize(this, Json);

    public static SmsNoReplyCompanySetting FromJsonOrDefault(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new SmsNoReplyCompanySetting();
        try
        {
            // The options here are case-sensitive, so only "mode" and "text" are read.
            var parsed = JsonSerializer.Deserialize<SmsNoReplyCompanySetting>(json, Json)
                         ?? new SmsNoReplyCompanySetting();
            // An unknown mode is read as the default.
            if (!Enum.IsDefined(parsed.Mode)) parsed.Mode = SmsNoReplyMode.Default;
            return parsed;
        }
        catch (JsonException)
        {
            return new SmsNoReplyCompanySetting();
        }
    }

    /// <summary>
    /// Any mode other than Own or Off is described as the standard line.
    /// </summary>
    public string Describe() => Mode switch
    {
        SmsNoReplyMode.Own => $"egen tekst: \"{Text}\"",
        SmsNoReplyMode.Off => "ingen linje",
        _ => "standard",
    };
}
