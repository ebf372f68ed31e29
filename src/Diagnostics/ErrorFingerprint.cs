/*
 * Builds a short, stable hash for grouping repeated error reports. Up to five stack frames are
 * reduced to method signatures with digits masked. When no frame can be parsed, the scrubbed
 * message is used instead. This way, varying line numbers, counters and personal data don't split
 * one fault into many groups.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Pos.Domain.Diagnostics;

public static partial class ErrorFingerprint
{
    public const int Frames = 5;

    [GeneratedRegex(@"^\s*at\s+(.+?)(?:\s+in\s+.+)?$")]
    private static partial Regex FrameRx();
    [GeneratedRegex(@"\d+")]
    private static partial Regex DigitsRx();

    public static IReadOnlyList<string> TopFrames(string? stack, int count = Frames)
    {
        var frames = new List<string>();
        if (string.IsNullOrWhiteSpace(stack)) return frames;
        foreach (var line in stack.Split('\n'))
        {
            var m = FrameRx().Match(line.TrimEnd('\r'));
            if (!m.Success) continue;
            var sig = m.Groups[1].Value;
            // Cutting at the first parenthesis removes the parameter list. A parenthesis at index
            // 0 leaves the signature whole.
            var paren = sig.IndexOf('(');
            if (paren > 0) sig = sig[..paren];
            sig = DigitsRx().Replace(sig.Trim(), "#");
            if (sig.Length == 0) continue;
            frames.Add(sig);
            if (frames.Count >= count) break;
        }
        return frames;
    }

    /// <summary>
    /// The four parts are joined with newlines and hashed with SHA-256. The first 16 hex digits (8
    /// bytes) are returned in lower case, so equal inputs always give equal fingerprints.
    /// </summary>
    public static string Compute(string component, string kind, string? exceptionType, string? stack, string? message)
    {
        var frames = TopFrames(stack);
        var body = frames.Count > 0
            ? string.Join("|", frames)
            : DigitsRx().Replace(ErrorReportScrubber.Scrub(message ?? "").Trim(), "#");
        // Caps the body at 300 characters, so messages that differ only beyond that point share
        // one fingerprint.
        if (body.Length > 300) body = body[..300];
        var raw = $"{component}\n{kind}\n{exceptionType}\n{body}";
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(raw))).Substring(0, 16).ToLowerInvariant();
    }
}
