/*
 * Defines the fixed string codes an order uses for attachment kinds, garment condition codes,
 * claim statuses, claim reasons and claim line kinds, each with lookups for validity and display
 * labels. Attachment content is classified by its leading bytes, and PDF is accepted only for cash
 * receipts. GarmentCondition is stored as a JSON column, and both ToJson and FromJson pass it
 * through Clean. Whatever is written or read back therefore keeps only known codes in the fixed
 * list order, bounded text and at most four distinct non-empty photo ids. An empty condition
 * becomes null rather than a stored object, and Summary and TagText render a condition as one line
 * of optionally translated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Orders;

/// <summary>
/// Bilagstyper, deres opbevaringstid og tilladte filtyper.
/// </summary>
public static class AttachmentKinds
{
    public const string OrderLine     = "order-line";      // knyttet til en ordrelinje
    public const string Claim         = "claim";           // knyttet til en reklamation
    public const string CustomerPhoto = "customer-photo";  // foto knyttet til kunden
    public const string CashReceipt   = "cash-receipt";

	/// <summary>
	/// IsKnown checks this array, so a new kind must be added here as well as declared as a
	/// constant, or it is rejected.
	/// </summary>
	public static readonly string[] All = [OrderLine, Claim, CustomerPhoto, CashReceipt];

    /// <summary>
    /// 3 × 1024 × 1024 = 3,145,728 bytes.
    /// </summary>
    public const int MaxBytes = 3 * 1024 * 1024;
    public const int MaxPixels = 1600;

    /// <summary>Om typen er en af dem i <see cref="All"/>.</summary>
    public static bool IsKnown(string k)    => k is not null && All.Contains(k);
    /// <summary>
    /// Only customer photos count as personal; the other three kinds do not.
    /// </summary>
    public static bool IsPersonal(string k) => k is CustomerPhoto;

    /// <summary>Hvor længe (i dage) et bilag af typen opbevares.</summary>
    public static int RetentionDays(string kind) => kind switch
    {
        CustomerPhoto   => 3650,
        Claim           => 1095,
        CashReceipt     => 2557,
        _               => 180,
    };

    /// <summary>
    /// Image signatures are checked first for every kind, so a JPEG or PNG is accepted whatever
    /// kind is given; null means the bytes match no allowed type.
    /// </summary>
    public static string? FileType(ReadOnlySpan<byte> b, string kind)
    {
        var image = ImageType(b);
        if (image is not null) return image;

        // Only cash receipts may be PDFs, recognised by the ASCII prefix "%PDF-"; the length test
        // demands at least six bytes.
        return kind == CashReceipt && b.Length > 5 && b[0] == '%' && b[1] == 'P' && b[2] == 'D' && b[3] == 'F' && b[4] == '-'
            ? "application/pdf"
            : null;
    }

	public static string? ImageType(ReadOnlySpan<byte> b)
	{
		// JPEG data starts with FF D8 FF; the length test requires at least four bytes.
		if (b.Length > 3 && b is [0xFF, 0xD8, 0xFF, ..]) return "image/jpeg";
		// The eight-byte PNG signature; at least nine bytes are required, so a buffer holding only
		// the signature is not accepted.
		if (b.Length > 8 && b is [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, ..]) return "image/png";
		return null;
	}
}

/// <summary>
/// Tøjets tilstand ved indlevering:<br/>
/// faste koder, mærke, farve, risikoaccept, fritekst og fotos.
/// </summary>
public sealed class GarmentCondition
{
    /// <summary>
    /// Limits applied in Clean: text 300, brand 60 and colour 40 characters, and at most 4 photo
    /// ids.
    /// </summary>
    public const int MaxText   = 300;
    public const int MaxBrand  = 60;
    public const int MaxColour = 40;
    public const int MaxPhotos = 4;

    [JsonPropertyName("codes")]
    public List<string> Codes { get; set; } = [];                 // GarmentConditionCodes (nøgler)
    [JsonPropertyName("brand")]
    public string? Brand { get; set; }
    [JsonPropertyName("colour")]
    public string? Colour { get; set; }
    [JsonPropertyName("riskAccepted")]
    public bool RiskAccepted { get; set; }
    [JsonPropertyName("text")]
    public string? Text { get; set; }
    [JsonPropertyName("photos")]
    public List<Guid> Photos { get; set; } = [];                  // maks. MaxPhotos

    /// <summary>
    /// Empty and whitespace-only strings count as empty, so a field that Cap reduced to "" still
    /// leaves the condition empty.
    /// </summary>
    [JsonIgnore]
    public bool IsEmpty
        => Codes.Count == 0 && string.IsNullOrWhiteSpace(Brand) && string.IsNullOrWhiteSpace(Colour)
           && !RiskAccepted && string.IsNullOrWhiteSpace(Text) && Photos.Count == 0;

    /// <summary>Til kolonnen. Null for en tom tilstand.</summary>
    public string?   ToJson() => Clean() is { IsEmpty: false } g ? JsonSerializer.Serialize(g, Json) : null;

    /// <summary>
    /// Returns a new instance and leaves this one unchanged. Codes are taken by walking the fixed
    /// list, so unknown codes drop out, duplicates collapse and the order follows the list:
    /// ["wear", "x", "stain", "stain"] becomes ["stain", "wear"]. Photos drop Guid.Empty and
    /// duplicates before the first four are kept.
    /// </summary>
    public GarmentCondition Clean() => new()
    {
        Codes        = [.. GarmentConditionCodes.All.Select(x => x.Code).Where(Codes.Contains)],
        Brand        = Cap(Brand,  MaxBrand),
        Colour       = Cap(Colour, MaxColour),
        RiskAccepted = RiskAccepted,
        Text         = Cap(Text,   MaxText),
        Photos       = [.. Photos.Where(p => p != Guid.Empty).Distinct().Take(MaxPhotos)],
    };

    /// <summary>Fjerner kontroltegn (bortset fra linjeskift), trimmer og afkorter til <paramref name="max"/>.</summary>
    private static string? Cap(string? s, int max)
    {
        // Null, empty or whitespace-only input yields null, which the serializer then omits.
        if (string.IsNullOrWhiteSpace(s)) return null;
        // Tabs and carriage returns are removed and line feeds kept; trimming runs after the
        // filter, so control characters at the edges cannot shield surrounding spaces.
        var t = new string(s.Where(ch => !char.IsControl(ch) || ch == '\n').ToArray()).Trim();
        // Truncation keeps the first max UTF-16 characters.
        return t.Length <= max ? t : t[..max];
    }

    /// <summary>
    /// Brudt json giver null, ligesom en tom tilstand.
    /// </summary>
    public static GarmentCondition? FromJson(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return null;
        // Read data is cleaned exactly as on write, so column values are bounded the same way; the
        // literal JSON null also ends as null.
        try { return JsonSerializer.Deserialize<GarmentCondition>(json, Json)?.Clean() is { IsEmpty: false } g ? g : null; }
        catch (JsonException) { return null; }
    }

    /// <summary>Json på renset form; null hvis tom eller ugyldig.</summary>
    public static string? Normalize(string? json) => FromJson(json)?.ToJson();

    /// <summary>
    /// Én linje med koder, mærke, farve, risikoaccept, fritekst og antal fotos.<br/>
    /// Faste tekster sendes gennem <paramref name="translate"/>, hvis den er givet.
    /// </summary>
    public string Summary(Func<string, string>? translate = null)
    {
        var tr = translate ?? (s => s);
        var parts = new List<string>();
        // Unknown codes are skipped here, but Summary does not call Clean, so Brand, Colour and
        // Text appear as held by this instance.
        if (Codes.Count > 0) parts.Add(string.Join(", ", Codes.Where(GarmentConditionCodes.IsKnown).Select(c => tr(GarmentConditionCodes.Label(c)))));
        if (!string.IsNullOrWhiteSpace(Brand))  parts.Add(tr("Mærke:") + " " + Brand);
        if (!string.IsNullOrWhiteSpace(Colour)) parts.Add(tr("Farve:") + " " + Colour);
        if (RiskAccepted)                       parts.Add(tr("Kunden accepterer risikoen"));
        // Line feeds kept by Cap are flattened so the summary stays on one line.
        if (!string.IsNullOrWhiteSpace(Text))   parts.Add(Text.Replace('\n', ' '));
        // The plural text is a format template, so a translator must keep the {0} placeholder;
        // with 3 photos "{0} fotos" gives "3 fotos".
        if (Photos.Count > 0) parts.Add(Photos.Count == 1 ? tr("1 foto") : string.Format(tr("{0} fotos"), Photos.Count));
        return string.Join(" · ", parts);
    }

    /// <summary>
    /// Kun de kendte koder og en eventuel risikoaccept.
    /// </summary>
    public string TagText(Func<string, string>? translate = null)
    {
        var tr = translate ?? (s => s);
        // Same code labels as in Summary, without brand, colour, text or photos.
        var t = Codes.Where(GarmentConditionCodes.IsKnown).Select(c => tr(GarmentConditionCodes.Label(c))).ToList();
        if (RiskAccepted) t.Add(tr("Risiko"));
        return string.Join(", ", t);
    }

    /// <summary>
    /// Null properties are left out of the JSON; the two lists are always written, as empty arrays
    /// when empty.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
}

/// <summary>
/// Tilstandskoderne er en lille fast liste, ikke fritekst.
/// </summary>
public static class GarmentConditionCodes
{
    public const string Stain         = "stain";
    public const string Damage        = "damage";
    public const string Hole          = "hole";
    public const string MissingButton = "missingButton";
    public const string Discolouration= "discolouration";
    public const string Wear          = "wear";

    /// <summary>
    /// This order is the order Clean gives codes; Text is the Danish label.
    /// </summary>
    public static readonly IReadOnlyList<(string Code, string Text)> All =
    [
        (Stain,           "Plet"),
        (Damage,          "Skade"),
        (Hole,            "Hul"),
        (MissingButton,   "Manglende knap"),
        (Discolouration,  "Misfarvning"),
        (Wear,            "Slid"),
    ];

    /// <summary>
    /// FirstOrDefault on a value tuple returns (null, null) when nothing matches, so an unknown
    /// code such as "tear" is shown as itself.
    /// </summary>
    public static string Label(string code) => All.FirstOrDefault(x => x.Code == code).Text ?? code;
    public static bool IsKnown(string code) => All.Any(x => x.Code == code);
}

/// <summary>
/// En reklamations status.
/// </summary>
public static class ClaimStatuses
{
    public const string Open        = "open";
    public const string Redo        = "redo";
    public const string Refunded    = "refunded";
    public const string Compensated = "compensated";
    public const string Rejected    = "rejected";

    public static readonly string[] All = [Open, Redo, Refunded, Compensated, Rejected];

    /// <summary>Alle statusser undtagen Open.</summary>
    public static readonly string[] Outcomes = [Redo, Refunded, Compensated, Rejected];

    public static bool IsKnown(string? s)   => s is not null && All.Contains(s);
    public static bool IsOutcome(string? s) => s is not null && Outcomes.Contains(s);

    /// <summary>
    /// Unknown statuses display as their raw code, and null as an empty string.
    /// </summary>
    public static string Label(string? s) => s switch
    {
        Open        => "Åben",
        Redo        => "Gratis omgang",
        Refunded    => "Refusion",
        Compensated => "Erstatning",
        Rejected    => "Afvist",
        _           => s ?? "",
    };
}

/// <summary>
/// Årsagen er en lille fast liste, ikke fritekst.
/// </summary>
public static class ClaimReasons
{
    /// <summary>
    /// Same string value as GarmentConditionCodes.Damage; its meaning depends on which list checks
    /// it.
    /// </summary>
    public const string Damage         = "damage";
    public const string StainLeft      = "stainLeft";
    public const string Lost           = "lost";
    public const string WrongTreatment = "wrongTreatment";
    public const string Shrunk         = "shrunk";
    public const string Other          = "other";

    /// <summary>
    /// Display order, which differs from the order of the constants above.
    /// </summary>
    public static readonly IReadOnlyList<(string Code, string Label)> All =
    [
        (Damage,         "Skade på varen"),
        (StainLeft,      "Pletten er ikke væk"),
        (Shrunk,         "Krympet / misfarvet"),
        (WrongTreatment, "Forkert behandling"),
        (Lost,           "Mistet eller forbyttet"),
        (Other,          "Andet"),
    ];

    /// <summary>
    /// No match yields a default tuple with a null Label, so the raw code is shown, or "" for null.
    /// </summary>
    public static string Label(string? code) => All.FirstOrDefault(x => x.Code == code).Label ?? code ?? "";
    public static bool IsKnown(string? code) => All.Any(x => x.Code == code);
}

/// <summary>
/// Linjetyper der hører til en reklamation.
/// </summary>
public static class ClaimLineKinds
{
    public const string Compensation = "claimCompensation";

    /// <summary>Om linjetypen er en erstatningslinje.</summary>
    public static bool IsCompensation(string? k) => k == Compensation;

    /// <summary>
    /// Ordinal comparison makes lookups case-sensitive, matching the == test in IsCompensation.
    /// </summary>
    public static readonly IReadOnlySet<string> All = new HashSet<string>(StringComparer.Ordinal) { Compensation };
}
