using System.Security.Cryptography;

namespace Pos.Domain.ClipCards;

/// <summary>
/// Klippekortnummer: "K" + 10 kropstegn + ét kontroltegn, i alt 12 tegn.
///
/// Kontroltegnet er den vægtede sum (vægt 2·i + 1) af kropstegnenes plads i alfabetet, taget modulo
/// alfabetets længde. Ved normalisering oversættes O→0 og I/L→1; et nummer med forkert længde,
/// præfiks, tegn eller kontroltegn giver <c>null</c>.
/// </summary>
public static class ClipCardNumbers
{
    /// <summary>
    /// Tilladte tegn i kroppen og kontroltegnet (I, L, O og U udeladt).
    /// </summary>
    public const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";

    /// <summary>Antal tegn inkl. præfikset "K".</summary>
    public const int Length = 12;

    public static string Generate()
    {
        Span<char> c = stackalloc char[Length];
        c[0] = 'K';
        for (int i = 1; i <= 10; i++)
        {
            // GetInt32 draws uniformly from 0 to Alphabet.Length − 1, so every body character is
            // in the alphabet and Check never sees an IndexOf of −1.
            c[i] = Alphabet[RandomNumberGenerator.GetInt32(Alphabet.Length)];
        }
        // The check character covers only the ten body characters; the "K" prefix is not weighted.
        c[11] = Check(c.Slice(1, 10));
        return new string(c);
    }

    private static char Check(ReadOnlySpan<char> body)
    {
        int sum = 0;
        for (int i = 0; i < body.Length; i++)
        {
            // Weights are 1, 3, 5, …, 19; all are odd and the alphabet has 32 characters, so a
            // single changed character always changes the check character.
            sum += (2 * i + 1) * Alphabet.IndexOf(body[i]);
        }
        return Alphabet[sum % Alphabet.Length];
    }

    /// <summary>
    /// Normaliserer en indtastning til kanonisk nummer, eller <c>null</c>: store bogstaver, mellemrum,
    /// bindestreg og plus fjernes, O→0 og I/L→1 efter præfikset, derefter tjek af længde, præfiks,
    /// alfabet og kontroltegn.
    /// </summary>
    public static string? Normalize(string? input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return null;
        }

        var s = new string(
            input.Trim().ToUpperInvariant().Where(ch => ch is not (' ' or '-' or '+')).ToArray());

        if (s.Length != Length || s[0] != 'K')
        {
            return null;
        }

        // The mapping applies only after the prefix, so a leading "K" is kept; it also runs on the
        // check character, which is drawn from the same alphabet.
        var body = s[1..].Replace('O', '0').Replace('I', '1').Replace('L', '1');
        // Catches characters that survive the mapping but are not in the alphabet, such as U,
        // before Check would use an index of −1.
        if (!body.All(Alphabet.Contains))
        {
            return null;
        }

        // The body is 11 characters here: ten weighted characters followed by the check character.
        if (Check(body.AsSpan(0, 10)) != body[^1])
        {
            return null;
        }

        return "K" + body;
    }

    /// <summary>
    /// Om indtastningen kan normaliseres til et gyldigt klippekortnummer.
    /// </summary>
    public static bool IsCardNumber(string? input)
    {
        var n = Normalize(input);
        return n is not null;
    }

    /// <summary>Visningsformat i grupper, f.eks. "K123 4567 89AB"; andre længder vises uændret.</summary>
    public static string Display(string number)
    {
        if (number.Length != Length)
        {
            return number;
        }
        return $"{number[..4]} {number[4..8]} {number[8..]}";
    }
}
