using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Catalog;

/// <summary>
/// Én kampagne: »køb X betal for Y«, »X stk for N kr«, »% på X. stk« eller sæt. Gyldigheden kan
/// begrænses af periode, ugedage, klokkeslæt og udsalgssteder.
/// </summary>
public sealed class Campaign
{
    // Kinds: "buyXpayY" | "percentOnNth" | "xForAmount" | "bundle".
    public const string KindBuyXPayY = "buyXpayY";
    public const string KindXForAmount = "xForAmount";
    public const string KindPercentOnNth = "percentOnNth";
    public const string KindBundle = "bundle";

    [JsonPropertyName("id")] public Guid Id { get; set; }
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("kind")] public string Kind { get; set; } = KindBuyXPayY;

    [JsonPropertyName("buyQty")] public int BuyQty { get; set; } = 3;
    [JsonPropertyName("payQty")] public int PayQty { get; set; } = 2;
    [JsonPropertyName("cheapestFree")] public bool CheapestFree { get; set; } = true;

    // Inkluderede varer.
    [JsonPropertyName("itemIds")] public List<Guid> ItemIds { get; set; } = new();
    // Varer i en af disse grupper indgår også.
    [JsonPropertyName("groupIds")] public List<Guid> GroupIds { get; set; } = new();

    /// <summary>
    /// Sæt: komponenter, hver med varer eller grupper og et antal. Tomt = ikke et sæt.
    /// </summary>
    [JsonPropertyName("components")] public List<CampaignComponent> Components { get; set; } = new();

    [JsonPropertyName("amount")] public decimal Amount { get; set; }
    [JsonPropertyName("percent")] public decimal Percent { get; set; }

    [JsonPropertyName("validFrom")] public DateTime? ValidFrom { get; set; }
    [JsonPropertyName("validTo")] public DateTime? ValidTo { get; set; }

    /// <summary>
    /// Ugedage 1-7 (man-søn); tom = alle dage.
    /// </summary>
    [JsonPropertyName("weekdays")] public List<int> Weekdays { get; set; } = new();

    /// <summary>Klokkeslæt H:MM[:SS] eller H.MM[.SS]; tom = hele dagen.</summary>
    [JsonPropertyName("timeFrom")] public string? TimeFrom { get; set; }
    [JsonPropertyName("timeTo")] public string? TimeTo { get; set; }

    [JsonPropertyName("priority")] public int Priority { get; set; }
    /// <summary>Må kombineres med anden rabat.</summary>
    [JsonPropertyName("combinable")] public bool Combinable { get; set; }

    /// <summary>Højst så mange anvendelser pr. salg; tom = ingen grænse.</summary>
    [JsonPropertyName("maxApplications")] public int? MaxApplications { get; set; }

    /// <summary>
    /// Udsalgssteder; tom = alle steder.
    /// </summary>
    [JsonPropertyName("shopIds")] public List<Guid> ShopIds { get; set; } = new();

    /// <summary>Aktiv uden at slettes.</summary>
    [JsonPropertyName("active")] public bool Active { get; set; } = true;

    /// <summary>
    /// Rabatkategori; standard »rabat«.
    /// </summary>
    [JsonPropertyName("category")] public string Category { get; set; } = "rabat";

    public static readonly IReadOnlyList<string> Kinds = new[] { KindBuyXPayY, KindXForAmount, KindPercentOnNth, KindBundle };

    /// <summary>
    /// H allows a one-digit hour; the quotes make the separators literal, independent of culture.
    /// </summary>
    private static readonly string[] ClockFormats = { "H':'mm", "H':'mm':'ss", "H'.'mm", "H'.'mm'.'ss" };

    /// <summary>
    /// Fortolker et klokkeslæt med kolon eller punktum, med eller uden sekunder; <c>null</c> når
    /// intet kan fortolkes.
    /// </summary>
    public static TimeOnly? ParseClock(string? s)
    {
        // Null, blank or unparseable text gives null, which IsValidAt treats as no time limit.
        return TimeOnly.TryParseExact((s ?? "").Trim(), ClockFormats,
            CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t : null;
    }

    /// <summary>
    /// Er kampagnen gyldig i dette øjeblik på dette sted? Aktiv, inden for perioden
    /// (<c>ValidFrom</c> til, men ikke med, <c>ValidTo</c>), på en tilladt ugedag, inden for
    /// klokkeslættene og på et tilladt udsalgssted.
    /// </summary>
    public bool IsValidAt(DateTime localNow, Guid? shopId)
    {
        if (!Active) return false;
        // ValidFrom is inclusive and ValidTo exclusive; both are compared with the local time as
        // given, without converting.
        if (ValidFrom is { } from && localNow < from) return false;
        if (ValidTo is { } to && localNow >= to) return false;
        if (Weekdays.Count > 0)
        {
            // Søndag er 7 i ugedagslisten.
            int day = localNow.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)localNow.DayOfWeek;
            if (!Weekdays.Contains(day)) return false;
        }
        // The window runs from TimeFrom up to, but not including, TimeTo. A TimeTo earlier than
        // TimeFrom leaves no valid time, so windows past midnight are not supported.
        if (ParseClock(TimeFrom) is { } tf && TimeOnly.FromDateTime(localNow) < tf) return false;
        if (ParseClock(TimeTo) is { } tt && TimeOnly.FromDateTime(localNow) >= tt) return false;
        // When shops are restricted, a sale without a shop id never qualifies.
        if (ShopIds.Count > 0 && (shopId is not { } shop || !ShopIds.Contains(shop))) return false;
        return true;
    }
}

public sealed class CampaignComponent
{
    [JsonPropertyName("itemIds")] public List<Guid> ItemIds { get; set; } = new();
    [JsonPropertyName("groupIds")] public List<Guid> GroupIds { get; set; } = new();
    [JsonPropertyName("qty")] public int Qty { get; set; } = 1;
}

/// <summary>
/// Kampagnelisten: gemmes som JSON-tekst i indstillingerne under nøglen <see cref="SettingKey"/>
/// og valideres før den gemmes.
/// </summary>
public static class Campaigns
{
    public const string SettingKey = "campaigns";

    /// <summary>Rabattypen for kampagnelinjer.</summary>
    public const string DiscountKind = "campaign";

    /// <summary>
    /// Case-insensitive reading accepts stored JSON whose property names differ only in case.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };
    public const int MaxCampaigns = 100;

    public static string ToJson(IEnumerable<Campaign> campaigns) =>
        JsonSerializer.Serialize(campaigns.ToList(), Json);

    /// <summary>
    /// Tom eller ugyldig værdi = ingen kampagner. Accepterer både en liste og et objekt hvis første
    /// værdi er listen.
    /// </summary>
    public static List<Campaign> FromJsonOrEmpty(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new();
        try
        {
            List<Campaign>? list;
            // A leading "{" means a wrapper object, whose first property value is taken as the
            // list; anything else is read as a bare list.
            if (!json.TrimStart().StartsWith('{'))
            {
                list = JsonSerializer.Deserialize<List<Campaign>>(json, Json);
            }
            else
            {
                var wrapper = JsonSerializer.Deserialize<Dictionary<string, List<Campaign>>>(json, Json);
                list = wrapper?.Values.FirstOrDefault();
            }
            list?.RemoveAll(c => c is null);
            // A JSON null for a list property overwrites the default, so the lists are restored
            // here; the rest of the code calls .Count on them without null checks.
            foreach (var c in list ?? new())
            {
                c.ItemIds ??= new();
                c.GroupIds ??= new();
                c.Components ??= new();
                c.Weekdays ??= new();
                c.ShopIds ??= new();
                if (string.IsNullOrWhiteSpace(c.Category)) c.Category = "rabat";
            }
            return list ?? new();
        }
        catch (JsonException)
        {
            return new();
        }
    }

    /// <summary>
    /// Validerer hele listen og returnerer fejlteksterne; tom liste = i orden.
    /// </summary>
    public static List<string> Validate(IReadOnlyList<Campaign> campaigns)
    {
        var errors = new List<string>();
        if (campaigns.Count > MaxCampaigns)
            errors.Add($"Højst {MaxCampaigns} kampagner.");
        for (int i = 0; i < campaigns.Count; i++)
        {
            var c = campaigns[i];
            // Unnamed campaigns are labelled by their 1-based position, so every error text still
            // points to a campaign.
            var n = string.IsNullOrWhiteSpace(c.Name) ? $"Kampagne {i + 1}" : c.Name.Trim();
            if (string.IsNullOrWhiteSpace(c.Name)) errors.Add(n + ": navn mangler.");
            else if (c.Name.Trim().Length > 60) errors.Add(n + ": navnet må højst være 60 tegn.");
            if (!Campaign.Kinds.Contains(c.Kind))
            {
                errors.Add(n + ": ukendt type.");
                // An unknown type skips the remaining checks for that campaign, since its
                // type-specific rules cannot apply.
                continue;
            }
            if (!DiscountCategories.IsKnown(c.Category))
                errors.Add(n + ": ukendt kategori.");
            switch (c.Kind)
            {
                case Campaign.KindBuyXPayY:
                    if (!(c.BuyQty >= 2 && c.PayQty >= 1 && c.PayQty < c.BuyQty))
                        errors.Add(n + ": \"køb X betal for Y\" kræver X ≥ 2 og 1 ≤ Y < X.");
                    break;
                case Campaign.KindXForAmount:
                    if (!(c.BuyQty >= 2 && c.Amount > 0))
                        errors.Add(n + ": \"X stk for N kr\" kræver X ≥ 2 og et beløb over 0.");
                    break;
                case Campaign.KindPercentOnNth:
                    if (!(c.BuyQty >= 2 && c.Percent > 0 && c.Percent <= 100))
                        errors.Add(n + ": \"% på X. stk\" kræver X ≥ 2 og 0 < procent ≤ 100.");
                    break;
                case Campaign.KindBundle:
                    if (c.Components.Count < 2
                        || c.Components.Any(p => p.Qty < 1 || (p.ItemIds.Count == 0 && p.GroupIds.Count == 0))
                        || c.Amount <= 0)
                        errors.Add(n + ": et sæt skal have mindst 2 dele med varer eller grupper og en pris over 0.");
                    break;
            }
            // Bundles select their goods through components, so only the other types need item or
            // group ids at the top level.
            if (c.Kind != Campaign.KindBundle && c.ItemIds.Count == 0 && c.GroupIds.Count == 0)
                errors.Add(n + ": vælg varer eller grupper.");
            // The amount is in kroner; up to 2 decimals keeps it a whole number of øre.
            if (decimal.Round(c.Amount, 2) != c.Amount)
                errors.Add(n + ": beløbet må højst have 2 decimaler.");
            if (c.ValidFrom is { } vf && c.ValidTo is { } vt && vt <= vf)
                errors.Add(n + ": slutdatoen skal være efter startdatoen.");
            if (c.MaxApplications is < 1)
                errors.Add(n + ": maks. antal pr. salg skal være mindst 1 (tom = ingen grænse).");
            if (c.Weekdays.Any(d => d < 1 || d > 7))
                errors.Add(n + ": ugedage skal være 1–7.");
            // Empty text means no limit; only non-empty text that fails to parse is reported.
            if (!string.IsNullOrEmpty(c.TimeFrom) && Campaign.ParseClock(c.TimeFrom) is null
                || !string.IsNullOrEmpty(c.TimeTo) && Campaign.ParseClock(c.TimeTo) is null)
                errors.Add(n + ": klokkeslæt skal skrives TT:MM.");
        }
        return errors;
    }
}
