/*
 * Carries an error report upload and the reply to it, and strips secrets and personal data from
 * free text, as ErrorFingerprint.Compute does for messages. Scrub applies its patterns in a fixed
 * order. Auth headers and key=value secrets come first, so their values are hidden whole. Then
 * come status tokens, e-mail addresses, 13 to 19 digit card-like numbers, the six-plus-four digit
 * pattern and phone-like digit runs. Long mixed tokens are handled last, after every earlier
 * replacement is already in place.
 */
using System.Text.RegularExpressions;

namespace Pos.Domain.Diagnostics;

public sealed record ErrorReportUpload
{
    public string Component { get; init; } = "";
    public string? Version { get; init; }
    public string? DeviceId { get; init; }
    public string? DeviceName { get; init; }
    /// <summary>
    /// With these defaults, a bare upload is one error of the generic kind with an empty
    /// fingerprint.
    /// </summary>
    public string Kind { get; init; } = ErrorKinds.Error;
    public string Severity { get; init; } = "error";
    public string Fingerprint { get; init; } = "";
    public string? ExceptionType { get; init; }
    public string? Message { get; init; }
    public string? Stack { get; init; }
    public DateTime? OccurredAt { get; init; }
    public int Count { get; init; } = 1;
    public string? LogGzipBase64 { get; init; }
}

public sealed record ErrorReportUploadResult(Guid Id, bool Accepted, bool Duplicate, bool Critical);

public static partial class ErrorReportScrubber
{
    public const string Hidden = "[skjult]";

    [GeneratedRegex(@"(?i)\b(Bearer|Basic)\s+[A-Za-z0-9._~+/=\-]{8,}")]
    private static partial Regex AuthHeaderRx();
    [GeneratedRegex(@"(?i)(\b(?:password|passwd|pwd|secret|client_secret|token|access_token|refresh_token|api[_-]?key|apikey|authorization)\b""?\s*[=:]\s*""?)([^\s"",;&]+)")]
    private static partial Regex KeyValueSecretRx();
    [GeneratedRegex(@"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}")]
    private static partial Regex EmailRx();
    /// <summary>
    /// Matches 13 to 19 digits with at most one space or dash between neighbours, not touching word
    /// characters or dashes.
    /// </summary>
    [GeneratedRegex(@"(?<![\w\-])(?:\d[ \-]?){12,18}\d(?![\w\-])")]
    private static partial Regex PanRx();
    /// <summary>
    /// Matches six digits whose first is 0 to 3 and third is 0 or 1, then an optional dash, then
    /// four digits.
    /// </summary>
    [GeneratedRegex(@"(?<![\w\-+])[0-3]\d[01]\d\d\d-?\d{4}(?![\w\-])")]
    private static partial Regex CprRx();
    [GeneratedRegex(@"(?<![\w\-.,:])(\+?\d(?:[ ]?\d){7,14})(?![\w\-.,:]*\d)(?![\w\-])")]
    private static partial Regex PhoneRx();
    /// <summary>
    /// Matches base32-alphabet tokens of 10 to 32 characters after "k=" in a query, after "Kode ",
    /// or as the value of a statusToken key. Only the JSON and key forms also accept lower case.
    /// </summary>
    [GeneratedRegex(@"(?<=[?&]k=)[A-Z2-7]{10,32}|(?<=\bKode )[A-Z2-7]{10,32}\b|(?<=""(?i:statusToken)""\s*:\s*"")[A-Za-z2-7]{10,32}(?="")|(?<=\b(?i:statusToken)[=: ]\s*)[A-Za-z2-7]{10,32}\b")]
    private static partial Regex StatusTokenRx();
    [GeneratedRegex(@"(?<![A-Za-z0-9+/_\-])[A-Za-z0-9+/_\-]{33,}={0,2}")]
    private static partial Regex LongTokenRx();
    [GeneratedRegex(@"^[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}$")]
    private static partial Regex GuidRx();

    public static string Scrub(string? text)
    {
        // Null gives an empty string, and empty input is returned unchanged.
        if (string.IsNullOrEmpty(text)) return text ?? "";
        var s = AuthHeaderRx().Replace(text, m => m.Groups[1].Value + " " + Hidden);
        s = KeyValueSecretRx().Replace(s, m => m.Groups[1].Value + Hidden);
        s = StatusTokenRx().Replace(s, "***");
        s = EmailRx().Replace(s, "[e-mail]");
        s = PanRx().Replace(s, m => m.Value.Count(char.IsDigit) < 13 ? m.Value : "[kortnr]");
        s = CprRx().Replace(s, "[cpr]");
        // Keeps only the last two digits and drops separators and the plus sign. For example, "+45
        // 12 34 56 78" has ten digits and becomes "********78".
        s = PhoneRx().Replace(s, m =>
        {
            var digits = new string(m.Value.Where(char.IsDigit).ToArray());
            return new string('*', digits.Length - 2) + digits[^2] + digits[^1];
        });
        // Only runs of 33 or more characters that mix letters and digits are hidden.
        // Identifier-like names and GUIDs are kept.
        s = LongTokenRx().Replace(s, m =>
        {
            var v = m.Value;
            if (!v.Any(char.IsDigit) || !v.Any(char.IsLetter)) return v;
            if (IsIdentifierLike(v) || GuidRx().IsMatch(v)) return v;
            return Hidden;
        });
        return s;
    }

    /// <summary>
    /// True when the string has an underscore and each part between underscores is empty, all
    /// letters, or at most four letters and digits. For example, ORDER_LINE_V2 passes, but a part
    /// like ab12cd fails.
    /// </summary>
    private static bool IsIdentifierLike(string s) =>
        s.Contains('_') && s.Split('_').All(p => p.Length == 0 || p.All(char.IsLetter) || (p.Length <= 4 && p.All(char.IsLetterOrDigit)));
}
