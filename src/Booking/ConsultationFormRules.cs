/*
 * Checks a consultation form template and cleans the answers a client sends for it. Validate both
 * reports errors and rewrites the fields in place, giving every field a unique non-empty key and a
 * tidied option list, so it has to run before the fields are saved and before Clean looks answers
 * up by key. Clean turns each answer into its stored form by field type, which Show later renders
 * as display text.
 */
using System.Globalization;

namespace Pos.Domain.Booking;

/// <summary>
/// What a form looks like when it is saved, and what a client is
/// allowed to send back.
/// </summary>
public static class ConsultationFormRules
{
    public const int MaxTitle = 120;
    public const int MaxIntro = 2000;
    public const int MaxFields = 40;
    public const int MaxLabel = 200;
    public const int MaxHelp = 400;
    public const int MaxOptions = 25;
    public const int MaxOption = 100;
    public const int MaxConsent = 4000;
    public const int MaxAnswer = 2000;
    public const int MaxSignedName = 120;
    public const int DefaultValidMonths = 12;

    public static List<string> Validate(string title, List<FormField> fields,
        string consent, int? validMonths)
    {
        var errors = new List<string>();
        if (string.IsNullOrWhiteSpace(title)) errors.Add("Skriv en titel.");
        else if (title.Trim().Length > MaxTitle) errors.Add($"Titlen må højst være {MaxTitle} tegn.");
        if (fields.Count == 0) errors.Add("Tilføj mindst ét spørgsmål.");
        if (fields.Count > MaxFields) errors.Add($"Højst {MaxFields} spørgsmål.");
        if (string.IsNullOrWhiteSpace(consent)) errors.Add("Skriv samtykketeksten, kunden skriver under på.");
        else if (consent.Length > MaxConsent) errors.Add($"Samtykketeksten må højst være {MaxConsent} tegn.");
        // A null validMonths passes, since the pattern only matches actual numbers outside 0–120.
        if (validMonths is < 0 or > 120) errors.Add("Gyldighed: 0–120 måneder.");

        var used = new HashSet<string>(StringComparer.Ordinal);
        var n = 0;
        foreach (var f in fields)
        {
            n++;
            // A key is what an answer hangs on: short, code-like and unique.
            var key = new string((f.Key ?? "").Where(char.IsAsciiLetterOrDigit).Take(20).ToArray());
            // An empty or already used key becomes "f" plus a counter starting at the field's
            // position: a third field whose key "navn" is taken gets "f3", or "f4" if "f3" is also
            // used.
            for (var k = n; key.Length == 0 || used.Contains(key); k++) key = "f" + k.ToString(CultureInfo.InvariantCulture);
            used.Add(key);
            f.Key = key;
            if (!FormFieldTypes.IsKnown(f.Type)) errors.Add($"Spørgsmål {n}: ukendt type.");
            if (string.IsNullOrWhiteSpace(f.Label)) errors.Add($"Spørgsmål {n}: skriv spørgsmålet.");
            else if (f.Label.Length > MaxLabel) errors.Add($"Spørgsmål {n}: højst {MaxLabel} tegn.");
            if (f.Help is { Length: > MaxHelp }) errors.Add($"Spørgsmål {n}: hjælpeteksten må højst være {MaxHelp} tegn.");
            // Semicolons inside an option become commas because Clean splits checklist answers on
            // ';'; blank and duplicate options are dropped.
            f.Options = f.Options.Select(o => (o ?? "").Trim().Replace(';', ','))
                .Where(o => o.Length > 0).Distinct().ToList();
            if (f.Type == FormFieldTypes.Checklist && f.Options.Count == 0)
                errors.Add($"Spørgsmål {n}: tilføj valgmuligheder.");
            // These limits are checked before non-checklist options are cleared below, so they
            // apply to every field type.
            if (f.Options.Count > MaxOptions || f.Options.Any(o => o.Length > MaxOption))
                errors.Add($"Spørgsmål {n}: højst {MaxOptions} valgmuligheder á {MaxOption} tegn.");
            if (f.Type != FormFieldTypes.Checklist) f.Options.Clear();
        }
        return errors;
    }

    /// <summary>
    /// An answers blob from a client, cleaned: unknown keys dropped, checklist
    /// values held against the field's own options (which also keeps a hand-
    /// edited form from smuggling arbitrary text into the saved record),
    /// lengths capped. A required field left blank is reported, not guessed.
    /// </summary>
    public static (Dictionary<string, string> Answers, List<string> Errors) Clean(
        List<FormField> fields, IReadOnlyDictionary<string, string> raw)
    {
        var answers = new Dictionary<string, string>(StringComparer.Ordinal);
        var errors = new List<string>();
        foreach (var f in fields)
        {
            // A missing key or a null value counts as an empty answer.
            var v = raw.TryGetValue(f.Key, out var r) ? (r?.Trim() ?? "") : "";
            switch (f.Type)
            {
                case FormFieldTypes.YesNo:
                    // Matching is case-insensitive after trimming, so "Yes" becomes "ja"; anything
                    // unrecognised becomes empty and may then trip the required check.
                    v = v.ToLowerInvariant() switch
                        { "ja" or "yes" or "1" or "true" => "ja",
                          "nej" or "no" or "0" or "false" => "nej",
                          _ => "" };
                    break;
                case FormFieldTypes.Checklist:
                    // Only entries that exactly match an option survive, rejoined in option order:
                    // with options A, B, C the input "B;x;A" is stored as "A; B".
                    var chosen = v.Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                        .Where(f.Options.Contains).Distinct().ToList();
                    v = string.Join("; ", f.Options.Where(chosen.Contains));
                    break;
                case FormFieldTypes.Date:
                    // Saved as yyyy-MM-dd; dd-MM-yyyy, as shown on screen, is
                    // accepted on the way in too.
                    if (v.Length == 0) break;
                    // A dd-MM-yyyy entry is rewritten to yyyy-MM-dd; an unparseable date is
                    // reported and discarded rather than stored.
                    if (DateOnly.TryParseExact(v, ["yyyy-MM-dd", "dd-MM-yyyy"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                        v = d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    else { errors.Add(f.Label + ": skriv en dato (dd-mm-åååå)."); v = ""; }
                    break;
                default:
                    // Text and any unknown type are cut to MaxAnswer and reported, so the stored
                    // value keeps the first 2000 characters.
                    if (v.Length > MaxAnswer) { errors.Add($"{f.Label}: højst {MaxAnswer} tegn."); v = v[..MaxAnswer]; }
                    break;
            }
            // A required checklist left with no choices adds no error.
            if (f.Required && v.Length == 0 && f.Type != FormFieldTypes.Checklist)
                errors.Add("Udfyld: " + f.Label);
            // Empty answers are left out of the result rather than stored as empty strings.
            if (v.Length > 0) answers[f.Key] = v;
        }
        return (answers, errors);
    }

    /// <summary>One saved answer as Danish text for display.</summary>
    public static string Show(FormField f, string answer)
    {
        if (string.IsNullOrEmpty(answer)) return "–";
        // Any yes/no value other than "ja" shows as "Nej", and a date that does not parse as
        // yyyy-MM-dd is shown unchanged.
        return f.Type switch
        {
            FormFieldTypes.YesNo => answer == "ja" ? "Ja" : "Nej",
            FormFieldTypes.Date => DateOnly.TryParseExact(answer, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                ? d.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) : answer,
            _ => answer,
        };
    }
}
