using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Pos.Domain.Entities;

namespace Pos.Domain.GiftCards;

/// <summary>Linjetyperne et salg med gavekort giver i bilaget.</summary>
public static class GiftCardLineKinds
{
    /// <summary>Salg af et gavekort til enkeltformål.</summary>
    public const string Sale = "giftCardSale";
    /// <summary>Salg af et gavekort til flerformål.</summary>
    public const string SaleMulti = "giftCardSaleMulti";
    /// <summary>Indløsning af et gavekort.</summary>
    public const string Redeemed = "giftCardRedeemed";
    /// <summary>Betaling med et eksternt gavekort.</summary>
    public const string External = "externalGiftCard";

    /// <summary>En salgslinje for et gavekort.</summary>
    public static bool IsSale(string? k) => k is Sale or SaleMulti;
    /// <summary>Indløsning af et gavekort.</summary>
    public static bool IsRedeemed(string? k) => k is Redeemed;
    /// <summary>Betaling med et eksternt gavekort.</summary>
    public static bool IsExternal(string? k) => k is External;
    /// <summary>Linjer der trækker beløbet fra.</summary>
    public static bool IsMinusLine(string? k) => k is Redeemed or External;

    /// <summary>Alle gavekort-linjetyper.</summary>
    public static readonly IReadOnlySet<string> All = new HashSet<string>(StringComparer.Ordinal) { Sale, SaleMulti, Redeemed, External };

    /// <summary>Linjerne for programmets egne gavekort (ikke eksterne).</summary>
    public static readonly IReadOnlySet<string> Own = new HashSet<string>(StringComparer.Ordinal) { Sale, SaleMulti, Redeemed };
}

/// <summary>Gavekortnumre.</summary>
public static class GiftCardNumbers
{
    public const char Prefix = 'G';

    /// <summary>Et tilfældigt kortnummer (12 tegn inkl. præfiks).</summary>
    public static string Generate() => BearerCardNumbers.Generate(Prefix);

    /// <summary>Normaliserer et indskannet nummer (fjerner bindestreg, mellemrum og +; stort; O→0, I/L→1) og returnerer null hvis det ikke er et gyldigt nummer.</summary>
    public static string? Normalize(string? input) => BearerCardNumbers.Normalize(input, Prefix);

    /// <summary>Er det gyldigt normaliseret? Hvis nej er det et fejlscan.</summary>
    public static bool IsCardNumber(string? input) => Normalize(input) is not null;

    /// <summary>Præsentation: <c>XXXX XXXX XXXX</c>.</summary>
    public static string Display(string number) => BearerCardNumbers.Display(number);

    /// <summary>Maskeret visning på kvitteringer: <c>**** **** 1234</c>.</summary>
    public static string Masked(string number) =>
        number.Length < 4 ? number : $"**** **** {number[^4..]}";
}

/// <summary>Regler for saldo, udløb og indløsning af gavekort.</summary>
public static class GiftCardEngine
{
    /// <summary>Saldoen i øre: summen af kortets posteringer.</summary>
    public static long Balance(IEnumerable<GiftCardEntry> entries) => entries.Sum(e => e.AmountOre);

    /// <summary>Er kortet udløbet på tidspunktet?</summary>
    public static bool IsExpired(GiftCard card, DateTime nowUtc) => card.ExpiresAt is { } expires && expires <= nowUtc;

    /// <summary>Udløbstidspunktet for et kort solgt nu (null = ingen udløbsdato).</summary>
    public static DateTime? ExpiresAt(GiftCardType type, DateTime soldUtc) =>
        type.ExpiryMonths is { } months ? soldUtc.AddMonths(months) : null;

    /// <summary>Hvorfor kortet ikke kan indløses (null = det kan det).</summary>
    public static string? RedeemProblem(GiftCard? card, long balanceOre, DateTime nowUtc, long pendingOre = 0)
    {
        if (card is null) return "Gavekortet findes ikke";
        if (card.CancelledAt is not null) return "Gavekortet er annulleret";
        if (IsExpired(card, nowUtc)) return "Gavekortet er udløbet";
        // Pending amounts already reserved in the current sale are subtracted, so a card cannot be
        // spent twice within one sale.
        if (balanceOre - pendingOre <= 0) return "Gavekortet er brugt op";
        return null;
    }

    /// <summary>Fast id for kortets udstedelsespostering, udledt af kortets id.</summary>
    public static Guid IssueEntryId(Guid cardId)
    {
        // XOR on two bytes gives a stable, reversible id that differs from the card id, so the
        // issue entry can be recreated without a lookup.
        var bytes = cardId.ToByteArray();
        bytes[0] ^= 0x3C;
        bytes[15] ^= 0xC3;
        return new Guid(bytes);
    }

    /// <summary>Hvor meget af en refusion der går tilbage på kortet.</summary>
    public static long BackOnCard(long paidByCardOre, long alreadyBackOre, long refundOre) =>
        Math.Clamp(Math.Min(paidByCardOre - alreadyBackOre, refundOre), 0L, long.MaxValue);

    /// <summary>Saldoen som tekst.</summary>
    public static string BalanceText(long balanceOre) =>
        balanceOre > 0 ? $"rest {Money.FormatDkk(balanceOre)}" : "brugt op";
}

/// <summary>Ihændehaver-kortnumre: præfiks, 10 tilfældige tegn og et kontroltegn.</summary>
public static class BearerCardNumbers
{
    public const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";
    /// <summary>Længde: præfiks + 10 tegn + kontroltegn.</summary>
    public const int Length = 12;

    /// <summary>Et tilfældigt nummer med det givne præfiks.</summary>
    public static string Generate(char prefix)
    {
        Span<char> chars = stackalloc char[Length];
        chars[0] = prefix;
        for (var i = 1; i < Length - 1; i++)
            chars[i] = Alphabet[RandomNumberGenerator.GetInt32(Alphabet.Length)];
        // The check character covers only the 10 random characters, not the prefix.
        chars[^1] = Check(chars[1..^1]);
        return new string(chars);
    }

    private static char Check(ReadOnlySpan<char> body)
    {
        var sum = 0;
        for (var i = 0; i < body.Length; i++)
            sum += (2 * i + 1) * Alphabet.IndexOf(body[i]);
        return Alphabet[sum % Alphabet.Length];
    }

    public static string? Normalize(string? input, char prefix)
    {
        if (string.IsNullOrWhiteSpace(input)) return null;
        var s = new string(input.Trim().ToUpperInvariant()
            .Where(c => c is not (' ' or '-' or '+')).ToArray());
        if (s.Length != Length || s[0] != prefix) return null;
        // The prefix is left untouched; only the body has O/I/L mapped to 0/1, since those letters
        // are not in Alphabet.
        var body = s[1..].Replace('O', '0').Replace('I', '1').Replace('L', '1');
        if (!body.All(c => Alphabet.Contains(c))) return null;
        // body has 11 characters: 10 data characters and the check character at the end.
        return Check(body[..10]) == body[^1] ? prefix + body : null;
    }

    /// <summary>
    /// Numbers of any other length are returned unchanged rather than split into groups.
    /// </summary>
    public static string Display(string number) =>
        number.Length == Length ? $"{number[..4]} {number[4..8]} {number[8..]}" : number;
}
