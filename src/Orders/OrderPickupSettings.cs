using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Orders;

/// <summary>
/// «Ordre der ligger og venter» — en (valgfri) servicefrist for afhentning,
/// som butikken sætter op: hvornår kunden påmindes, og hvornår en uafhentet
/// ordre må bortskaffes.
///
/// Hver sats er sin egen: en butik kan fx minde kunden kun én gang og slet ikke
/// bortskaffe. 0 eller mangel = ikke aktiv.
/// </summary>
public sealed class OrderPickupSettings
{
    /// <summary>Nøglen indstillingen gemmes under.</summary>
    public const string SettingKey = "orders.pickup";

    /// <summary>Loftet, så en skrivefejl ikke giver en frist på flere år.</summary>
    public const int MaxDays = 730;

    /// <summary>
    /// Matching is case-insensitive, and null values are left out when writing, so unset day counts
    /// never appear in the stored JSON.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    /// <summary>Påmind efter N dage. 0 eller tom = ingen påmindelser.</summary>
    [JsonPropertyName("reminderDays")]
    public int? ReminderDays { get; set; }

    /// <summary>
    /// Anden påmindelse. Kræver en første, og skal komme *efter* den.
    /// </summary>
    [JsonPropertyName("secondReminderDays")]
    public int? SecondReminderDays { get; set; }

    /// <summary>
    /// Afhentningsfristen i dage fra ordrens modtagelse. Er varen ikke hentet
    /// ved fristens udløb, må den bortskaffes. Tom = den bortskaffes slet ikke.
    /// </summary>
    [JsonPropertyName("disposeAfterDays")]
    public int? DisposeAfterDays { get; set; }

    /// <summary>Send påmindelsen også pr. e-mail. Som standard: til.</summary>
    [JsonPropertyName("reminderEmail")]
    public bool ReminderEmail { get; set; } = true;

    /// <summary>
    /// Only the first reminder switches reminders on; a second reminder alone never makes this
    /// true.
    /// </summary>
    [JsonIgnore]
    public bool RemindersOn => ReminderDays is > 0;

    [JsonIgnore]
    public bool AnyOn => RemindersOn || DisposeAfterDays is > 0;

    public string ToJson() => JsonSerializer.Serialize(this, Json);

    /// <summary>
    /// Tjekker indstillingerne og siger *hvad* der er galt — butikken skal
    /// kunne se det på skærmen, ikke bare «fejl».
    /// </summary>
    public List<string> Validate()
    {
        var fejl = new List<string>();

        // Each day count is range-checked separately, so one bad value never hides errors in the
        // others; null values are skipped.
        foreach (var (dage, navn) in new (int? Dage, string Navn)[]
        {
            (ReminderDays, "Påmind efter"),
            (SecondReminderDays, "Anden påmindelse efter"),
            (DisposeAfterDays, "Afhentningsfrist"),
        })
        {
            // Zero is rejected here, even though the getters treat 0 as off. Stored settings must
            // use null, not 0, to switch a rule off.
            if (dage is int d && (d < 1 || d > MaxDays))
                fejl.Add($"{navn} skal være mellem 1 og {MaxDays} dage");
        }

        if (SecondReminderDays is not null && ReminderDays is null)
            fejl.Add("Anden påmindelse kræver en første påmindelse");

        // An equal value is rejected too: second 3 after first 3 would send both reminders on the
        // same day.
        if (SecondReminderDays is int a && ReminderDays is int b && a <= b)
            fejl.Add("Anden påmindelse skal komme efter den første");

        return fejl;
    }

    public static OrderPickupSettings FromJson(string json)
    {
        OrderPickupSettings? v;
        // Every failure is raised as ArgumentException, so the callers below only need to catch
        // that one type.
        try { v = JsonSerializer.Deserialize<OrderPickupSettings>(json, Json); }
        catch (JsonException ex) { throw new ArgumentException($"{SettingKey} er ikke gyldig JSON: {ex.Message}", ex); }

        // The JSON literal "null" deserializes to null rather than throwing, so it is handled
        // separately.
        if (v is null) throw new ArgumentException($"{SettingKey} er tom.");
        var fejl = v.Validate();
        if (fejl.Count > 0) throw new ArgumentException(string.Join("; ", fejl));
        return v;
    }

    /// <summary>Læser uden at vælte: en mislykket læsning giver standardindstillingerne, aldrig en fejl.</summary>
    public static OrderPickupSettings FromJsonOrDefault(string json)
    {
        // Blank input skips parsing entirely; the defaults mean nothing is active and email is on.
        if (string.IsNullOrWhiteSpace(json)) return new OrderPickupSettings();
        try { return FromJson(json); }
        catch (ArgumentException) { return new OrderPickupSettings(); }
    }

    public static bool IsValidJson(string json)
    {
        try { FromJson(json); return true; }
        catch (ArgumentException) { return false; }
    }

    /// <summary>
    /// Tidspunktet påmindelserne måles fra: ordren klar (`readyAt`), ellers
    /// afhentningstidspunktet (`pickupDue`), ellers modtagelsen.
    /// </summary>
    public static DateTime ReminderBase(DateTime receivedAt, DateTime? readyAt, DateTime? pickupDue)
        => readyAt ?? pickupDue ?? receivedAt;

    /// <summary>
    /// Hvornår fristen er ude: modtagelsesdatoen plus `DisposeAfterDays` dage,
    /// på dagsniveau. Null når ingen frist er sat.
    /// </summary>
    public DateTime? Deadline(DateTime receivedAt)
        => DisposeAfterDays is int d && d > 0
            ? receivedAt.Date.AddDays(d)
            : null;

    /// <summary>
    /// Hvilken påmindelse der forfalder nu: 1, 2 eller 0. 2 kræver, at den anden
    /// *er sat* og den første sendt. 0 = ingen påmindelse forfalder.
    /// </summary>
    public int DueReminder(DateTime baseDate, DateTime now, bool firstSent, bool secondSent)
    {
        if (!RemindersOn) return 0;

        // The second reminder is never reported until the first has been sent, even if its day has
        // already passed.
        if (!firstSent)
            return now >= baseDate.AddDays(ReminderDays!.Value) ? 1 : 0;

        if (!secondSent
            && SecondReminderDays is int d && d > 0
            && now >= baseDate.AddDays(d))
            return 2;

        return 0;
    }

    /// <summary>
    /// Linjen på udleveringssedlen, f.eks. «Afhentes senest 16-07-2026.
    /// Uafhentede ting kan derefter bortskaffes.», eller null når
    /// fristen ikke er sat.
    /// </summary>
    public string? ReceiptText(DateTime receivedAt, Func<string, string>? translate = null)
    {
        // The deadline counts from receipt date at midnight: received 1 July 15:00 with 14 days
        // gives 15 July 00:00.
        if (Deadline(receivedAt) is not { } frist) return null;

        // Only the template is translated; the date is always formatted with the invariant culture
        // as dd-MM-yyyy.
        var tr = translate ?? (s => s);
        return string.Format(
            tr("Afhentes senest {0}. Uafhentede ting kan derefter bortskaffes."),
            frist.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Påmindelsesteksten til kunden, med fristen når den kendes.
    /// </summary>
    public static string ReminderText(int which, string shopName, string orderNo, DateTime? deadline) =>
        (which == 2
            ? $"Påmindelse nr. 2 fra {shopName}: ordre {orderNo} venter stadig på at blive afhentet."
            : $"Påmindelse fra {shopName}: ordre {orderNo} er klar og venter på at blive afhentet.")
        + (deadline is { } f ? $" Afhentes senest {f:dd-MM-yyyy}." : "");
}
