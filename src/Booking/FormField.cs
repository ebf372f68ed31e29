using System.Text.Json.Serialization;

namespace Pos.Domain.Booking;

/// <summary>One question on a form. The key is what the answers hang on.</summary>
public sealed class FormField
{
    /// <summary>
    /// Rewritten by ConsultationFormRules.Validate to a short ASCII key unique within the form.
    /// </summary>
    [JsonPropertyName("key")]      public string Key { get; set; } = "";
    [JsonPropertyName("type")]     public string Type { get; set; } = FormFieldTypes.Text;
    [JsonPropertyName("label")]    public string Label { get; set; } = "";
    [JsonPropertyName("help")]     public string? Help { get; set; }
    [JsonPropertyName("required")] public bool Required { get; set; }
    /// <summary>The options of a checklist.</summary>
    [JsonPropertyName("options")] public List<string> Options { get; set; } = new();
}
