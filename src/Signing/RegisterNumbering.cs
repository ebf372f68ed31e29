using System.Globalization;

namespace Pos.Domain.Signing;

/// <summary>
/// Nummerering pr. register. "plain": løbenummeret som det er. "prefixed": registernummeret
/// sættes foran løbenummeret (<c>{registerNo}-{seq}</c>); ved skift skrives
/// <c>Nummerering skiftet til {registerNo}-&lt;løbenummer&gt; fra nr {registerNo}-{seq}</c>.
/// </summary>
public static class RegisterNumbering
{
    public const string Plain = "plain";
    public const string Prefixed = "prefixed";

    /// <summary>
    /// The comparison is ordinal and case-sensitive; any value other than "prefixed" counts as
    /// plain.
    /// </summary>
    public static bool IsPrefixed(string scheme) => scheme == Prefixed;

    /// <summary>nr_text for en transaktion i registeret.</summary>
    public static string NrText(int registerNo, long seq) => $"{registerNo.ToString(CultureInfo.InvariantCulture)}-{seq.ToString(CultureInfo.InvariantCulture)}";

    /// <summary>Teksten skrevet på omskifterecorden.</summary>
    public static string SwitchText(int registerNo, long fromSeq) =>
        $"Nummerering skiftet til {registerNo}-<løbenummer> fra nr {NrText(registerNo, fromSeq)}";
}
