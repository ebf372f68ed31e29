using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Pos.Domain.Booking;

/// <summary>
/// A signature as drawn: a list of strokes, each a flat list of x,y pairs
/// on a fixed canvas of <see cref="Width"/> × <see cref="Height"/>.
/// </summary>
public static class SignatureStrokes
{
    public const int Width = 1000;
    public const int Height = 400;
    public const int MaxStrokes = 80;
    public const int MaxPoints = 6000;

    /// <summary>A Danish error message, or null when the signature is usable.</summary>
    public static string? Validate(List<List<int>>? strokes)
    {
        if (strokes is null || strokes.Count == 0) return "Underskriften mangler.";
        if (strokes.Count > MaxStrokes) return "Underskriften har for mange streger.";
        var points = 0;
        long length = 0;
        foreach (var s in strokes)
        {
            // Each stroke needs at least one x,y pair and an even count; a single odd value makes
            // the whole signature unreadable.
            if (s is null || s.Count < 2 || s.Count % 2 != 0) return "Underskriften kan ikke læses.";
            points += s.Count / 2;
            for (var i = 0; i < s.Count; i += 2)
            {
                if (s[i] is < 0 or > Width || s[i + 1] is < 0 or > Height) return "Underskriften kan ikke læses.";
                // Length is the Manhattan distance between consecutive points, summed over all
                // strokes; a 20-by-20 stroke counts 40.
                if (i >= 2) length += Math.Abs(s[i] - s[i - 2]) + Math.Abs(s[i + 1] - s[i - 1]);
            }
        }
        // Checked after the loop, so an out-of-range point anywhere is reported before size.
        if (points > MaxPoints) return "Underskriften er for stor.";
        // A dot or a tiny scratch is not a signature.
        if (length < 40) return "Underskriften mangler – skriv under i feltet.";
        return null;
    }

    /// <summary>The strokes as SVG path data; a single point becomes a short dash.</summary>
    public static string PathData(List<List<int>> strokes)
    {
        var sb = new StringBuilder();
        foreach (var s in strokes)
        {
            if (s.Count < 2) continue;
            sb.Append('M').Append(s[0].ToString(CultureInfo.InvariantCulture))
              .Append(' ').Append(s[1].ToString(CultureInfo.InvariantCulture));
            // A one-point stroke draws a 1-unit relative line so the round cap shows a dot.
            if (s.Count == 2) sb.Append(" l1 0");
            for (var i = 2; i + 1 < s.Count; i += 2)
                sb.Append(" L").Append(s[i].ToString(CultureInfo.InvariantCulture))
                  .Append(' ').Append(s[i + 1].ToString(CultureInfo.InvariantCulture));
            sb.Append(' ');
        }
        return sb.ToString().Trim();
    }

    public static string Svg(List<List<int>> strokes) =>
        $"<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 {Width} {Height}\" role=\"img\" aria-label=\"Underskrift\">"
        + $"<path d=\"{PathData(strokes)}\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"4\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/></svg>";

    /// <summary>Null when the text is empty, too long or not a list of strokes.</summary>
    public static List<List<int>>? Parse(string? json)
    {
        // The 200,000-character cap is checked before parsing; the result still needs Validate.
        if (string.IsNullOrWhiteSpace(json) || json.Length > 200_000) return null;
        try { return JsonSerializer.Deserialize<List<List<int>>>(json); }
        catch (JsonException) { return null; }
    }
}
