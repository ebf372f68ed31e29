/*
 * Defines a fixed list of seven branch profiles, each with a key, label, default features, wording
 * and starter catalog categories. Every lookup goes through Normalize, which maps a null or
 * unlisted key to the renseri profile, so Get always finds a match. IsValid instead checks the raw
 * key. DefaultFeatures starts from a profile's feature list and adds or removes appointments
 * depending on booking.
 */
namespace Pos.Domain.Branches;

/// <summary>
/// The branch types known to POS. A tenant's type decides its wording, default features and
/// starter catalog. An unknown value normalises to <see cref="Renseri"/>.
/// </summary>
public static class BranchTypes
{
    /// <summary>
    /// These values are the keys compared in Normalize and IsValid. Renseri doubles as the fallback
    /// profile.
    /// </summary>
    public const string Renseri = "renseri";
    public const string Cafe = "cafe";
    public const string Detail = "detail";
    public const string Frisor = "frisor";
    public const string Skonhed = "skonhed";
    public const string Service = "service";
    public const string Andet = "andet";

    /// <summary>A branch type's words, keyed by slot:
    /// order, intake, pickup, tag, item, subject.</summary>
    private static IReadOnlyDictionary<string, string> T(
        string order, string intake, string pickup,
        string tag = "Mærke", string item = "Vare",
        string subject = "Din ordre") => new Dictionary<string, string>
        {
            ["order"] = order, ["intake"] = intake, ["pickup"] = pickup,
            ["tag"] = tag, ["item"] = item,
            ["subject"] = subject,
        };

    /// <summary>
    /// String equality here is ordinal and case-sensitive, so "Frisor" or " frisor" normalises to
    /// renseri, and a null key also falls back.
    /// </summary>
    public static string Normalize(string? key) =>
        All.Any(b => b.Key == key) ? key! : Renseri;

    /// <summary>
    /// Normalize always returns a listed key, so First cannot throw here.
    /// </summary>
    public static BranchProfile Get(string? key) =>
        All.First(b => b.Key == Normalize(key));

    /// <summary>
    /// Unlike Normalize this does not fall back, so a null or unknown key returns false.
    /// </summary>
    public static bool IsValid(string? key) => All.Any(b => b.Key == key);

    /// <summary>
    /// Because it normalises first, an unknown key is treated as renseri and is not a salon.
    /// </summary>
    public static bool IsSalon(string? key) => Normalize(key) is Frisor or Skonhed;

    /// <summary>The type's default features. With booking on, salon types always get
    /// <c>appointments</c>; with booking off, no type has it.</summary>
    public static IReadOnlyList<string> DefaultFeatures(string? branch, bool booking)
    {
        var profile = Get(branch);
        if (booking && IsSalon(profile.Key) && !profile.Features.Contains("appointments"))
            return profile.Features.Append("appointments").ToArray();
        // Example: skonhed with booking off yields quickKeys and anonymousSale. Where and Append
        // build new arrays, so the profile's own list is left as it was.
        if (!booking && profile.Features.Contains("appointments"))
            return profile.Features.Where(f => f != "appointments").ToArray();
        // Reached when no change is needed: booking is on and the type is not a salon or already
        // lists appointments, or booking is off and appointments is absent.
        return profile.Features;
    }

    /// <summary>
    /// List order is the scan order for First and Any, so with a duplicate key Get would return the
    /// earlier entry.
    /// </summary>
    public static readonly IReadOnlyList<BranchProfile> All =
    [
        new(key: Renseri, label: "Renseri",
            features: ["orders", "tags", "customerAccounts", "quickKeys", "anonymousSale"],
            translations: T("Ordre", "Indlevering", "Afhentning", subject: "Dit tøj"),
            catalog: [new("Rens", ["Tøj", "Dyner og tæpper"]), new("Vask", ["Vask og fold"]),
                      new("Skrædder", ["Reparationer"])]),
        new(key: Cafe, label: "Café/Restaurant",
            features: ["quickKeys", "anonymousSale"],
            translations: T(order: "Bestilling", intake: "Bestilling", pickup: "Udlevering",
                            tag: "Label", item: "Vare"),
            catalog: [new("Drikkevarer", ["Kaffe og te", "Sodavand og juice"]),
                      new("Mad", ["Sandwich", "Kager"])]),
        new(key: Detail, label: "Detail/Butik",
            features: ["barcodeFirst", "anonymousSale", "customerAccounts"],
            translations: T(order: "Ordre", intake: "Bestilling", pickup: "Udlevering",
                            tag: "Label", item: "Vare"),
            catalog: [new("Varer", ["Diverse"])]),
        new(key: Frisor, label: "Frisør",
            features: ["quickKeys", "anonymousSale", "appointments"],
            translations: T(order: "Ordre", intake: "Bestilling", pickup: "Udlevering",
                            tag: "Label", item: "Vare"),
            catalog: [new("Behandlinger", ["Klip", "Farve"]), new("Produkter", ["Hårpleje"])]),
        new(key: Skonhed, label: "Skønhed",
            features: ["quickKeys", "anonymousSale", "appointments"],
            translations: T(order: "Ordre", intake: "Bestilling", pickup: "Udlevering",
                            tag: "Label", item: "Vare"),
            catalog: [new("Behandlinger", ["Negle", "Vipper og bryn", "Hudpleje", "Massage",
                                           "Voks", "Makeup"]),
                      new("Produkter", ["Hudpleje og makeup"])]),
        new(key: Service, label: "Service/Værksted",
            features: ["orders", "tags", "customerAccounts", "quickKeys", "anonymousSale"],
            translations: T(order: "Reparation", intake: "Modtagelse", pickup: "Udlevering",
                            tag: "Label", item: "Vare", subject: "Din reparation"),
            catalog: [new("Ydelser", ["Arbejdsløn", "Reparation"]), new("Reservedele", ["Dele"])]),
        new(key: Andet, label: "Andet",
            features: ["quickKeys", "anonymousSale", "customerAccounts"],
            translations: T(order: "Ordre", intake: "Bestilling", pickup: "Udlevering",
                            tag: "Label", item: "Vare"),
            catalog: [new("Varer", ["Diverse"])]),
    ];
}
