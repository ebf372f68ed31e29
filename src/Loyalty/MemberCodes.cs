using System.Security.Cryptography;

namespace Pos.Domain.Loyalty;

/// <summary>Medlemskort-koden: 'M' + 9 tegn fra et alfabet uden tvetydige bogstaver (I, L, O og U
/// indgår ikke). Små bogstaver, bindestreger, plus og mellemrum læses som den samme kode;
/// O læses som 0, I og L som 1.</summary>
public static class MemberCodes
{
    public const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";
    public const int Length = 10;

    public static string Generate()
    {
        Span<char> chars = stackalloc char[Length];
        chars[0] = 'M';
        // Position 0 is always 'M'; the other nine are drawn uniformly with a cryptographic RNG.
        for (int i = 1; i < Length; i++)
            chars[i] = Alphabet[RandomNumberGenerator.GetInt32(Alphabet.Length)];
        return new string(chars);
    }

    /// <summary>null hvis teksten ikke er en medlemskode.</summary>
    public static string? Normalize(string? input)
    {
        if (string.IsNullOrWhiteSpace(input)) return null;
        // Spaces, pluses and hyphens are removed anywhere, not only at the ends, before the length
        // is checked.
        var chars = new string(input.Trim().ToUpperInvariant()
            .Where(ch => ch is not (' ' or '+' or '-')).ToArray());
        if (chars.Length != Length || chars[0] != 'M') return null;
        // The mapping is applied only after the 'M' prefix, so the leading M is never altered. The
        // U has no mapping and is rejected.
        var body = chars[1..].Replace('O', '0').Replace('I', '1').Replace('L', '1');
        return body.All(ch => Alphabet.Contains(ch)) ? "M" + body : null;
    }

    public static bool IsMemberCode(string? input) => Normalize(input) is not null;
}
