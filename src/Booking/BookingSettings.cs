/*
 * Holds the booking configuration stored as one JSON value under SettingKey, with a default on
 * every property so an absent field falls back to it. FromJson deserializes and then runs
 * Validate, turning any Danish error messages into an ArgumentException; FromJsonOrDefault wraps
 * that and returns defaults instead of throwing. The JsonIgnore properties derive the effective
 * online step, per-shop online availability and the CSP frame-ancestors value from the stored
 * fields without being saved themselves.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Booking;

public sealed class BookingSettings
{
    /// <summary>
    /// Shared by ToJson and FromJson; null lists such as OnlineOffShopIds and EmbedOrigins are left
    /// out when writing, and on reading an absent property keeps its initializer default.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

    public const string SettingKey = "booking.settings";

    /// <summary>
    /// The only slot lengths Validate accepts, for SlotStepMin and for a non-zero
    /// OnlineSlotStepMin.
    /// </summary>
    public static readonly int[] AllowedSteps = [5, 10, 15, 20, 30, 60];

    /// <summary>
    /// The two values AnyStaffStrategy may take; Validate rejects anything else.
    /// </summary>
    public const string FewestBookings = "fewest";
    public const string Priority = "priority";

    [JsonPropertyName("slotStepMin")]
    public int SlotStepMin { get; set; } = 15;

    [JsonPropertyName("leadTimeMin")]
    public int LeadTimeMin { get; set; } = 120;

    [JsonPropertyName("horizonDays")]
    public int HorizonDays { get; set; } = 60;

    [JsonPropertyName("anyStaffStrategy")]
    public string AnyStaffStrategy { get; set; } = FewestBookings;

    [JsonPropertyName("reminderHours")]
    public int ReminderHours { get; set; } = 24;
    [JsonPropertyName("confirmationSms")]
    public bool ConfirmationSms { get; set; } = true;
    [JsonPropertyName("confirmationEmail")]
    public bool ConfirmationEmail { get; set; } = true;
    [JsonPropertyName("cancellationSms")]
    public bool CancellationSms { get; set; } = true;
    [JsonPropertyName("onlineEnabled")]
    public bool OnlineEnabled { get; set; } = false;
    [JsonPropertyName("onlineOffShopIds")]
    public List<Guid>? OnlineOffShopIds { get; set; }
    /// <summary>
    /// Zero means no separate online step, and EffectiveOnlineStepMin then uses SlotStepMin.
    /// </summary>
    [JsonPropertyName("onlineSlotStepMin")]
    public int OnlineSlotStepMin { get; set; } = 0;
    [JsonPropertyName("freeCancelHours")]
    public int FreeCancelHours { get; set; } = 24;
    [JsonPropertyName("embedAnySite")]
    public bool EmbedAnySite { get; set; } = true;
    [JsonPropertyName("embedOrigins")]
    public List<string>? EmbedOrigins { get; set; }
    [JsonPropertyName("requireEmail")]
    public bool RequireEmail { get; set; } = false;
    [JsonPropertyName("requirePhone")]
    public bool RequirePhone { get; set; } = true;
    [JsonPropertyName("customerAccounts")]
    public bool CustomerAccounts { get; set; } = false;
    [JsonPropertyName("requireAccount")]
    public bool RequireAccount { get; set; } = false;

    [JsonIgnore]  public bool AccountsOn => CustomerAccounts;
    /// <summary>
    /// RequireAccount only counts while CustomerAccounts is on, so turning accounts off lifts the
    /// requirement without clearing the stored flag.
    /// </summary>
    [JsonIgnore]  public bool AccountRequired => CustomerAccounts && RequireAccount;

    public string ToJson() => JsonSerializer.Serialize(this, Json);

    /// <summary>Returnerer en liste med fejl på dansk, eller en tom liste.</summary>
    public List<string> Validate()
    {
        // Every check runs and adds its own message, so the caller gets all problems at once; an
        // empty list means valid.
        var errors = new List<string>();
        if (!AllowedSteps.Contains(SlotStepMin))
            errors.Add("Tidsinterval skal være 5, 10, 15, 20, 30 eller 60 minutter.");
        // The upper bound 60 * 24 * 14 is 20160 minutes, that is 14 days.
        if (LeadTimeMin is < 0 or > 60 * 24 * 14)
            errors.Add("Tidligst booking skal være mellem 0 minutter og 14 dage.");
        if (HorizonDays is < 1 or > 366)
            errors.Add("Book højst frem skal være 1–366 dage.");
        if (AnyStaffStrategy is not (FewestBookings or Priority))
            errors.Add("Ukendt valg for Første ledige.");
        if (ReminderHours is < 0 or > 168)
            errors.Add("Påmindelse skal være 0–168 timer før.");
        if (OnlineSlotStepMin != 0 && !AllowedSteps.Contains(OnlineSlotStepMin))
            errors.Add("Tidsinterval online skal være 5, 10, 15, 20, 30 eller 60 minutter.");
        if (FreeCancelHours is < 0 or > 24 * 14)
            errors.Add("Gratis afbud skal være 0–336 timer før.");
        // More than 20 origins is one error, and the loop below still checks each entry, so an
        // oversized list can yield several messages.
        if (EmbedOrigins is { Count: > 20 })
            errors.Add("Højst 20 websteder må indlejre bookingsiden.");
        foreach (var o in EmbedOrigins ?? new())
            if (NormalizeOrigin(o) is null)
                errors.Add($"\"{o}\" er ikke en gyldig webadresse (fx https://salon.dk).");
        return errors;
    }

    /// <summary>Intervallet bookingsiden bruger: det online interval, ellers det almindelige.</summary>
    [JsonIgnore]
    public int EffectiveOnlineStepMin => OnlineSlotStepMin > 0 ? OnlineSlotStepMin : SlotStepMin;

    /// <summary>
    /// Online booking needs the global switch on and the shop absent from OnlineOffShopIds; a null
    /// list opts no shop out.
    /// </summary>
    public bool OnlineForShop(Guid shopId)
        => OnlineEnabled && !(OnlineOffShopIds?.Contains(shopId) ?? false);

    /// <summary>Normalisér en url til scheme://host(:port) eller null. https:// antages hvis det mangler.</summary>
    public static string? NormalizeOrigin(string? s)
    {
        // Trimmed input that is empty or holds a space or '*' is refused, so no wildcard reaches
        // the CSP value.
        s = (s ?? "").Trim();
        if (s.Length == 0 || s.Contains(' ') || s.Contains('*')) return null;
        if (!s.Contains("://", StringComparison.Ordinal)) s = "https://" + s;
        // Only http and https with a dotted host or localhost pass; "intranet" alone returns null.
        if (!Uri.TryCreate(s, UriKind.Absolute, out var u)
            || u.Scheme is not ("https" or "http")
            || string.IsNullOrEmpty(u.Host) || (!u.Host.Contains('.') && u.Host != "localhost")) return null;
        var host = u.IdnHost.ToLowerInvariant(); // punycode for IDN-hosts
        return u.IsDefaultPort ? u.Scheme + "://" + host : $"{u.Scheme}://{host}:{u.Port}";
    }

    /// <summary>CSP-værdien for websiden: hvor den må indlejres. "'self'" = ingen andre.</summary>
    public string FrameAncestors()
    {
        if (EmbedAnySite) return "*";
        var sites = (EmbedOrigins ?? new())
            .Select(NormalizeOrigin).Where(o => o is not null).Select(o => o!)  // ugyldige springes over
            .Distinct();
        return string.Join(' ', new[] { "'self'" }.Concat(sites));
    }

    /// <summary>Parse en lagret værdi; kaster ved ugyldigt JSON eller ugyldige værdier.</summary>
    public static BookingSettings FromJson(string json)
    {
        BookingSettings? s;
        try { s = JsonSerializer.Deserialize<BookingSettings>(json, Json); }
        // Tekniske .NET-fejl hører ikke hjemme i flash-teksten på skærmen.
        catch (JsonException) { throw new ArgumentException("Indstillingerne for tidsbestilling kan ikke læses."); }
        if (s is null) throw new ArgumentException("Indstillingerne for tidsbestilling kan ikke læses.");
        var errors = s.Validate();
        if (errors.Count > 0) throw new ArgumentException(string.Join(" ", errors));
        return s;
    }

    /// <summary>Værdi for den gemte nøgle, eller standard hvis ingen er gemt.</summary>
    public static BookingSettings FromJsonOrDefault(string? json)
    {
        // Blank input means nothing is stored yet; unreadable or invalid stored values also fall
        // back to defaults through the catch below instead of reaching the caller.
        if (string.IsNullOrWhiteSpace(json)) return new BookingSettings();
        try { return FromJson(json); }
        catch (ArgumentException) { return new BookingSettings(); }
    }
}
