using System.Text.RegularExpressions;
using Pos.Domain.Sms;

namespace Pos.Domain.Sms;

/// <summary>
/// The text after appending, the line that was added (null when none) and whether the
/// short line had to be used.
/// </summary>
public sealed record SmsNoReplyResult(string Text, string? Line, bool Shortened);

public static class SmsNoReply
{
    /// <summary>
    /// {shop} and {phone} are the only fields Render replaces.
    /// </summary>
    public const string DefaultTemplate = "Svar ikke på denne SMS. Kontakt {shop} på {phone}.";
    public const string DefaultTemplateNoPhone = "Svar ikke på denne SMS. Kontakt {shop}.";
    public const string ShortLine = "Svar ikke på denne SMS.";

    // Longest template a merchant may save.
    public const int MaxTemplateLength = 160;

    // Longest shop name allowed in the line.
    public const int MaxShopNameLength = 60;

    /// <summary>
    /// Matches a brace pair with no brace inside, so "{a{b}" yields the field "b".
    /// </summary>
    private static readonly Regex Placeholder = new(@"\{([^{}]*)\}", RegexOptions.Compiled);
    private static readonly Regex Spaces = new(@"[ \t]{2,}", RegexOptions.Compiled);

    /// <summary>
    /// A Danish number as "42 12 34 56". Everything else is returned trimmed and unchanged,
    /// so an international or switchboard number still reads like the company wrote it.
    /// </summary>
    public static string? FormatPhone(string? phone)
    {
        if (string.IsNullOrWhiteSpace(phone)) return null;
        // Only a number that normalizes as Danish is regrouped; anything else is shown as typed.
        var norm = SmsNumber.Normalize(phone, false);
        if (norm is not null && SmsNumber.IsDanish(norm))
        {
            // Skips the first three characters of the normalized form, leaving the eight digits
            // grouped 2-2-2-2.
            var digits = norm[3..];
            return $"{digits[..2]} {digits[2..4]} {digits[4..6]} {digits[6..]}";
        }
        return phone.Trim();
    }

    /// <summary>
    /// Resolves the template the way it will be sent. Returns null when nothing is left.
    /// </summary>
    public static string? Render(string? template, string? noPhoneTemplate, string? shop, string? phone)
    {
        template = string.IsNullOrWhiteSpace(template) ? DefaultTemplate : template!.Trim();
        // Falls back only when the template needs a phone; a template without {phone} is kept even
        // with no phone.
        if (FormatPhone(phone) is null && template.Contains("{phone}", StringComparison.Ordinal))
        {
            // No phone on the shop: the sentence cannot carry an empty field. A blank
            // noPhoneTemplate means the built-in one is used.
            template = string.IsNullOrWhiteSpace(noPhoneTemplate)
                ? DefaultTemplateNoPhone
                : noPhoneTemplate!.Trim();
            // A fallback template that still asks for a phone is replaced by the built-in one, so
            // no empty field reaches the message.
            if (template.Contains("{phone}", StringComparison.Ordinal))
                template = DefaultTemplateNoPhone;
        }
        // With no shop name the line says "os".
        var shopName = string.IsNullOrWhiteSpace(shop) ? "os" : shop!.Trim();
        var text = template
            .Replace("{shop}", shopName, StringComparison.Ordinal)
            .Replace("{phone}", FormatPhone(phone) ?? "", StringComparison.Ordinal);
        // Line breaks become spaces and runs of spaces or tabs shrink to one, keeping the line on
        // a single line.
        text = Spaces.Replace(text.Replace('\r', ' ').Replace('\n', ' '), " ").Trim();
        return string.IsNullOrEmpty(text) ? null : text;
    }

    /// <summary>The long text, then the line on its own line at the end.</summary>
    public static string Join(string text, string line) =>
        text.EndsWith('\n') ? text + line : text + "\n" + line;

    /// <summary>
    /// Adds the line without going over the allowed number of parts. Prefers the long line,
    /// falls back to the short one, and drops the line when neither fits.
    /// </summary>
    public static SmsNoReplyResult Append(string text, string line, int maxParts)
    {
        // No line or no text leaves the text untouched and reports nothing as added or shortened.
        if (string.IsNullOrWhiteSpace(line) || string.IsNullOrWhiteSpace(text))
            return new(text, null, false);

        // A maxParts of zero or below is treated as one part.
        var limit = Math.Max(1, maxParts);
        var withLine = Join(text, line);
        if (SmsText.Measure(withLine).Parts <= limit) return new(withLine, line, false);

        // Skipped when the line already is the short one, because it was measured just above.
        if (line != ShortLine)
        {
            var withShort = Join(text, ShortLine);
            if (SmsText.Measure(withShort).Parts <= limit)
                return new(withShort, ShortLine, true);
        }

        // Shortened is true here even though no line was added, so callers can tell it was dropped
        // for length.
        return new(text, null, true);
    }

    // Checks a template before it is saved: its length and that only known fields are used.
    public static List<string> Validate(string? template, bool allowPhone = true)
    {
        var errors = new List<string>();
        if (string.IsNullOrWhiteSpace(template))
        {
            errors.Add("Skriv en tekst til linjen.");
            return errors;
        }
        // The length counts the trimmed template, while field names are read from the untrimmed
        // text.
        if (template.Trim().Length > MaxTemplateLength)
            errors.Add($"Teksten må højst være {MaxTemplateLength} tegn.");
        foreach (Match match in Placeholder.Matches(template))
        {
            var name = match.Groups[1].Value;
            // Each unknown field gives its own error, so a repeated one appears more than once.
            if (name != "shop" && !(allowPhone && name == "phone"))
                errors.Add(allowPhone
                    ? "Ukendt felt {" + name + "}: brug {shop} og {phone}."
                    : "Feltet {" + name + "} kan ikke bruges her: brug {shop}.");
        }
        return errors;
    }

    /// <summary>
    /// Problems with a shop's name for the line, empty when it can be used as typed.
    /// </summary>
    public static List<string> ValidateShopName(string? name)
    {
        var errors = new List<string>();
        // A blank name is no error; ShopContact then falls back to the next name.
        if (string.IsNullOrWhiteSpace(name)) return errors;
        var trimmed = name.Trim();
        if (trimmed.Length > MaxShopNameLength)
            errors.Add($"Navn i SMS må højst være {MaxShopNameLength} tegn.");
        // Braces would be read as fields and line breaks would split the line; these are checked
        // before GSM-7, so only one error shows.
        if (trimmed.IndexOfAny(new[] { '{', '}', '\r', '\n' }) >= 0)
            errors.Add("Navn i SMS må ikke indeholde { } eller linjeskift.");
        else if (!SmsText.IsGsm7(trimmed))
        {
            // A character outside GSM-7 turns the whole message into UCS-2 and makes it
            // cost more parts.
            var bad = string.Concat(trimmed.Where(c => !SmsText.IsGsm7(c.ToString())).Distinct());
            errors.Add($"Navn i SMS indeholder tegn, som SMS ikke kan sende billigt ({bad}). Brug almindelige bogstaver.");
        }
        return errors;
    }

    public static List<string> ValidateShopPhone(string? phone)
    {
        var errors = new List<string>();
        if (string.IsNullOrWhiteSpace(phone)) return errors;
        // More than 20 characters is refused before normalizing.
        if (phone.Trim().Length > 20 || SmsNumber.Normalize(phone, true) is null)
            errors.Add("Telefon i SMS skal være et telefonnummer (8 cifre eller +landekode).");
        return errors;
    }

    /// <summary>
    /// The SMS name and phone first, then the shop's, then the company's.
    /// </summary>
    public static (string? Name, string? Phone) ShopContact(
        string? smsName, string? smsPhone,
        string? shopName, string? shopPhone,
        string? companyName, string? companyPhone)
    {
        return (FirstSet(smsName, shopName, companyName),
                FirstSet(smsPhone, shopPhone, companyPhone));
    }

    /// <summary>
    /// The first non-blank value wins, trimmed; all blank gives null.
    /// </summary>
    private static string? FirstSet(params string?[] values) =>
        values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v))?.Trim();

    public static readonly (string Label, string Line)[] Examples =
    {
        (
            "Ordre klar",
            "Din ordre 1234 er klar til afhentning. Beløb 245,00 kr."
        ),
        (
            "Bekræftelse af tid",
            "Bekræftelse: din tid hos Frisør skønhed tirsdag 3. november kl. 14:30. Klip og vask hos Anne. Se, flyt eller aflys: https://booking.example/b/abc123xyz"
        ),
    };
}
