using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Pos.Domain.Booking;

public static class OnlineBookingRules
{
    /// <summary>Maks. åbne bookinger pr. telefonnummer.</summary>
    public const int MaxOpenPerPhone = 3;

    /// <summary>Kun cifre; et "00"-præfiks og et 45-landskode-præfiks på 10-cifrede numre fjernes.</summary>
    public static string NormalizePhone(string phone)
    {
        // Keeps ASCII digits only, so "+45 12 34 56 78" becomes "4512345678"; empty or null input
        // gives "".
        var digits = new string((phone ?? "").Where(char.IsAsciiDigit).ToArray());
        // The "00" international prefix is dropped before the 45 check, so "004512345678" reduces
        // to "12345678".
        if (digits.StartsWith("00", StringComparison.Ordinal)) digits = digits[2..];
        // Only a 10-digit number loses a leading 45; an 8-digit local number that starts with 45
        // is kept whole.
        if (digits.Length == 10 && digits.StartsWith("45", StringComparison.Ordinal)) digits = digits[2..];
        return digits;
    }

    public static bool IsValidMobile(string phone)
    {
        var trimmed = (phone ?? "").Trim();
        // Rejects empty input, more than 24 characters, or any character other than digits, space,
        // brackets, plus and hyphen.
        if (trimmed.Length is 0 or > 24 || trimmed.Any(c => !char.IsAsciiDigit(c) && c != ' ' && c != '(' && c != ')' && c != '+' && c != '-')) return false;
        var digits = NormalizePhone(trimmed);
        // Eight digits pass on their own; 9 to 15 digits pass only when the number is written with
        // "+" or "00".
        return digits.Length == 8 || (digits.Length is >= 9 and <= 15 && (trimmed.StartsWith('+') || trimmed.StartsWith("00", StringComparison.Ordinal)));
    }

    /// <summary>
    /// Små bogstaver og ét mellemrum mellem ord; andre tegn end bogstaver og cifre bliver
    /// til mellemrum. Accenter fjernes, men ringen over å bevares.
    /// </summary>
    public static string NormalizeName(string name)
    {
        var decomposed = (name ?? "").Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
        var sb = new StringBuilder(decomposed.Length);
        foreach (var ch in decomposed)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(ch) == UnicodeCategory.NonSpacingMark)
            {
                // U+030A is kept so "å" recomposes under FormC, while other accents such as "é"
                // lose their mark.
                if (ch == '\u030A') sb.Append(ch); // ring over
                continue;
            }
            sb.Append(char.IsLetterOrDigit(ch) ? ch : ' ');
        }
        // Splitting on spaces collapses runs of separators, so "  Anne-Marie " becomes "anne
        // marie".
        return string.Join(' ', sb.ToString().Normalize(NormalizationForm.FormC).Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    public static bool SameCustomer(string phoneA, string nameA, string phoneB, string nameB)
    {
        var normPhoneA = NormalizePhone(phoneA);
        var normNameA = NormalizeName(nameA);
        // A match needs at least 8 phone digits and a non-empty name, so blank or short input
        // never counts as the same customer.
        return normPhoneA.Length >= 8 && normNameA.Length > 0 && normPhoneA == NormalizePhone(phoneB) && normNameA == NormalizeName(nameB);
    }

    /// <summary>Om aflysning endnu er gratis.</summary>
    /// <param name="freeCancelHours">Timer før starttidspunktet.</param>
    public static bool InFreeWindow(DateTime startsAtUtc, DateTime nowUtc, int freeCancelHours)
        => nowUtc <= BookingTime.AsUtc(startsAtUtc).AddHours(-Math.Max(0, freeCancelHours));

    /// <summary>Sidste tidspunkt for gratis aflysning.</summary>
    public static DateTime FreeUntilUtc(DateTime startsAtUtc, int freeCancelHours)
        => BookingTime.AsUtc(startsAtUtc).AddHours(-Math.Max(0, freeCancelHours));

    /// <summary>Starttiden ligger lokalt på et helt trin på mindst 5 minutter.</summary>
    public static bool OnGrid(DateTime startUtc, int stepMin)
    {
        var local = BookingTime.ToLocal(startUtc);
        // Negative step values are raised to 5. With a step of 15, 10:45:00 local passes and 10:50
        // does not.
        return local.Second == 0 && local.Millisecond == 0 && (local.Hour * 60 + local.Minute) % Math.Max(5, stepMin) == 0;
    }
}
