using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Booking;

/// <summary>
/// What is stored for a signed form — JSON, because the PROOF is exactly
/// this blob: the SHA-256 the salon keeps is re-computable from the saved
/// fields, answers and signature strokes.
/// Ordered keys + a canonical form keep that hash the same years from now,
/// so long as this shape is only ever ADDED to.
/// </summary>
public sealed class ConsultationFormContent
{
    [JsonPropertyName("v")]            public int FormatVersion { get; set; } = 1;
    [JsonPropertyName("title")]        public string Title { get; set; } = "";
    [JsonPropertyName("fields")]       public List<FormField> Fields { get; set; } = new();
    [JsonPropertyName("answers")]      public Dictionary<string, string> Answers { get; set; } = new();
    [JsonPropertyName("consent")]      public string ConsentText { get; set; } = "";
    [JsonPropertyName("templateId")]   public Guid TemplateId { get; set; }
    [JsonPropertyName("templateVersion")] public int TemplateVersion { get; set; }
    [JsonPropertyName("customerId")]   public Guid CustomerId { get; set; }
    [JsonPropertyName("appointmentId")] public Guid? AppointmentId { get; set; }
    [JsonPropertyName("signedName")]   public string SignedName { get; set; } = "";
    [JsonPropertyName("signedAt")]     public string SignedAt { get; set; } = "";
    [JsonPropertyName("signature")]    public List<List<int>> Signature { get; set; } = new();
    [JsonPropertyName("intro")]        public string? Intro { get; set; }

    /// <summary>
    /// Relaxed escaping writes Danish letters as-is; changing the options changes the bytes and so
    /// every stored hash.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>
    /// ToJson replaces Answers on this instance with the sorted copy.
    /// </summary>
    public string ToJson()
    {
        // Sorted answers — for lookup, but above all so the canonical form,
        // and the hash of it, never shift under the same content.
        Answers = Answers.OrderBy(a => a.Key, StringComparer.Ordinal)
            .ToDictionary(a => a.Key, a => a.Value, StringComparer.Ordinal);
        return JsonSerializer.Serialize(this, Json);
    }

    /// <summary>Null when the text is not something this writer wrote.</summary>
    public static ConsultationFormContent? FromJson(string json)
    {
        try { return JsonSerializer.Deserialize<ConsultationFormContent>(json, Json); }
        catch (JsonException) { return null; }  // a damaged record stays visible, just unreadable
    }

    /// <summary>
    /// Lower-case hex of SHA-256 over the UTF-8 bytes: always 64 characters.
    /// </summary>
    public static string Hash(string canonicalJson) =>
        Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes(canonicalJson))).ToLowerInvariant();
}
