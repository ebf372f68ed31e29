/*
 * Splits a comma-separated Danish address text into street, number, floor, door, postcode and
 * town, rebuilds an address line from such parts, and tidies search input. Parse first removes a
 * trailing postcode-and-town part, then reads street and number from the first remaining part and
 * floor and door from the second, leaving unmatched fields null.
 */
using System.Text.RegularExpressions;

namespace Pos.Domain.Addresses;

/// <summary>Parsing og normalisering af Dataforsyningens søgesvar-tekst.</summary>
public static partial class DanishAddressText
{
    /// <summary>Min/max længde for adressesøgetekst.</summary>
    public const int MinQueryLength = 3;
    public const int MaxQueryLength = 73;

    /// <summary>
    /// The lazy street must end in a non-digit; e.g. "Vestergade 12 B" gives street "Vestergade"
    /// and number "12 B".
    /// </summary>
    [GeneratedRegex(@"^(?<street>.*?\D)\s+(?<number>\d{1,3}\s?[A-Za-zÆØÅæøå]?)$", RegexOptions.CultureInvariant)]
    private static partial Regex StreetAndNumber();

    [GeneratedRegex(@"^(?<pc>\d{4})\s+(?<city>.+)$", RegexOptions.CultureInvariant)]
    private static partial Regex PostcodeAndTown();

    /// <summary>
    /// Floor is st, kl, k plus a digit, or one or two digits, with an optional dot; e.g. "2. tv"
    /// gives floor "2" and door "tv".
    /// </summary>
    [GeneratedRegex(@"^(?<floor>st|kl|k\d|\d{1,2})\.?(\s+(?<door>[\p{L}\d\-]{1,6}))?$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex FloorAndDoor();

    public static AddressSuggestion Parse(string text)
    {
        var tekst = (text ?? "").Trim();
        var dele = tekst.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();
        string? vej = null, nr = null, etage = null, doer = null, pc = null, by = null;
        if (dele.Count > 0)
        {
            // The last part is tested first because removing it shifts the list, so "8000 Aarhus
            // C" alone leaves no street.
            var m = PostcodeAndTown().Match(dele[^1]);
            if (m.Success) { pc = m.Groups["pc"].Value; by = m.Groups["city"].Value.Trim(); dele.RemoveAt(dele.Count - 1); }
        }
        if (dele.Count > 0)
        {
            var m = StreetAndNumber().Match(dele[0]);
            // The space is dropped, so "12 B" becomes "12B".
            if (m.Success) { vej = m.Groups["street"].Value.Trim(); nr = m.Groups["number"].Value.Replace(" ", ""); }
            else vej = dele[0];
        }
        if (dele.Count > 1)
        {
            var m = FloorAndDoor().Match(dele[1]);
            if (m.Success) { etage = m.Groups["floor"].Value; doer = m.Groups["door"].Success ? m.Groups["door"].Value : null; }
        }
        return new AddressSuggestion(tekst, vej, nr, etage, doer, pc, by);
    }

    /// <summary>Den nye adresselinje fra de strukturerede delfelter.</summary>
    public static string Line(string? street, string? number, string? floor, string? door)
    {
        var vej = string.Join(" ",
            new[] { street?.Trim(), number?.Trim() }.Where(x => !string.IsNullOrEmpty(x)));
        // E.g. floor "2." and door "tv" give "2. tv"; with no floor, door "3" stays "3".
        var rest = string.IsNullOrWhiteSpace(floor)
            ? door?.Trim()
            : floor.Trim().TrimEnd('.') + "." + (string.IsNullOrWhiteSpace(door) ? "" : " " + door!.Trim());
        return string.IsNullOrWhiteSpace(rest) ? vej : vej + ", " + rest;
    }

    /// <summary>Rens en søgetekst: styretegn bliver til mellemrum, der må ikke være flere
    /// mellemrum i træk, og meget lang tekst klippes til MaxQueryLength. Returnerer null hvis
    /// den rensede tekst er kortere end MinQueryLength.</summary>
    public static string? CleanQuery(string? q)
    {
        if (q is null) return null;
        var m = new string(q.Select(c => char.IsControl(c) ? ' ' : c).ToArray());
        // Collapses space runs and trims the ends before the length check, so "  a  b " becomes "a
        // b" and is kept.
        m = string.Join(' ', m.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        if (m.Length < MinQueryLength) return null;
        return m.Length <= MaxQueryLength ? m : m[..MaxQueryLength];
    }
}
