/*
 * Measures SMS text in encoding units and message parts, and normalises and masks recipient phone
 * numbers. Measure picks GSM-7 when every character is in the basic or extension table, and UCS-2
 * otherwise. SmsLength carries the result and derives the per-part limit from its part count.
 * Neither helper class keeps any state.
 */
using System.Text.RegularExpressions;

namespace Pos.Domain.Sms;

/// <summary>GSM‑7/UCS‑2 længdeberegning for unit‑/del‑tæller.</summary>
public static class SmsText
{
    public const int Gsm7Single = 160;
    public const int Gsm7Multi = 153;
    public const int Ucs2Single = 70;
    public const int Ucs2Multi = 67;

    private const string Basic = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
    private const string Extension = "^{}\\[~]|€\f";
    private static readonly HashSet<char> BasicSet = [.. Basic];
    private static readonly HashSet<char> ExtensionSet = [.. Extension];

    public static bool IsGsm7(string text) => text.All(c => BasicSet.Contains(c) || ExtensionSet.Contains(c));

    public static SmsLength Measure(string text)
    {
        text ??= "";
        if (IsGsm7(text))
        {
            // Each extension character counts as two units. For example, 159 plain characters plus
            // "€" make 161 units, and (161+152)/153 gives 2 parts.
            var units = text.Sum(c => ExtensionSet.Contains(c) ? 2 : 1);
            return new SmsLength(SmsEncoding.Gsm7, units, units <= Gsm7Single ? 1 : (units + Gsm7Multi - 1) / Gsm7Multi);
        }
        // Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane
        // counts as two.
        var u = text.Length;
        return new SmsLength(SmsEncoding.Ucs2, u, u <= Ucs2Single ? 1 : (u + Ucs2Multi - 1) / Ucs2Multi);
    }
}

public enum SmsEncoding { Gsm7, Ucs2 }
public readonly record struct SmsLength(SmsEncoding Encoding, int Units, int Parts)
{
    /// <summary>Tegn pr. del — grænserne viser brugeren.</summary>
    public int PerPart => Encoding == SmsEncoding.Gsm7
        ? (Parts > 1 ? SmsText.Gsm7Multi : SmsText.Gsm7Single)
        : (Parts > 1 ? SmsText.Ucs2Multi : SmsText.Ucs2Single);
}

/// <summary>
/// Modtagernummer → E.164 +45XXXXXXXX. Dansk (+45*) valideres strengt; udenlandske numre
/// accepteres kun med allowInternational (ellers <c>null</c>).
/// </summary>
public static class SmsNumber
{
    public static string? Normalize(string? input, bool allowInternational = false)
    {
        if (string.IsNullOrWhiteSpace(input)) return null;
        // Spaces, hyphens, parentheses and dots are stripped, and a leading 00 becomes +. For
        // example, "0045 12 34 56 78" yields "+4512345678".
        var t = Regex.Replace(input.Trim(), @"[\s\-().]", "");
        if (t.StartsWith("00")) t = "+" + t[2..];
        // Exactly eight bare digits are taken as a Danish number.
        if (Regex.IsMatch(t, @"^\d{8}$")) return "+45" + t;
        if (Regex.IsMatch(t, @"^\+45\d{8}$")) return t;
        if (Regex.IsMatch(t, @"^45\d{8}$")) return "+" + t;

        if (!allowInternational) return null;
        // A foreign number must start with + and a non-zero digit, then have 8 to 15 digits in
        // total.
        return Regex.IsMatch(t, @"^\+[1-9]\d{7,14}$") ? t : null;
    }

    /// <summary>Dansk = +45 efterfulgt af 8 cifre.</summary>
    public static bool IsDanish(string e164) => e164.StartsWith("+45", StringComparison.Ordinal) && e164.Length == 11;

    /// <summary>
    /// Maskér alle tegn undtagen de 2 sidste (højst 8 stjerner) — til visning.
    /// </summary>
    public static string Mask(string? phone)
    {
        var p = (phone ?? "").Trim();
        if (p.Length <= 2) return "**";
        // The star count is capped at eight, so "+4512345678" becomes "********78".
        var head = new string('*', Math.Min(p.Length - 2, 8));
        return head + p[^2..];
    }
}
