using Pos.Domain.Entities;

namespace Pos.Domain.ClipCards;

/// <summary>
/// Klippekortenes regler: det dækkede beløb, værdien pr. klip, hvad en indløsning bogfører,
/// forfaldsdatoen og hvornår et kort ikke kan indløses. Rene funktioner; beløb er i øre.
/// </summary>
public static class ClipCardEngine
{
    public static int UsesLeft(IEnumerable<ClipCardUse> uses) => uses.Sum(u => u.Uses);

    /// <summary>Hvad linjen dækker i alt: prisen, højst den angivne grænse og aldrig under 0.</summary>
    public static long CoveredValueOre(long unitPriceOre, long? maxValueOre) =>
        Math.Max(0L, Math.Min(unitPriceOre, maxValueOre ?? unitPriceOre));

    /// <summary>
    /// Pris delt med antal klip, afrundet væk fra nul. Ville de første (antal − 1) klip tilsammen
    /// overstige prisen, bruges den nedrundede deling i stedet. 0 ved ikke-positiv pris eller antal.
    /// </summary>
    public static long ValuePerUseOre(long priceOre, int uses)
    {
        if (uses <= 0 || priceOre <= 0)
        {
            return 0L;
        }
        // Rounds half away from zero: 1000 øre over 3 uses gives 333.33, so 333; 1000 over 8 gives
        // 125.
        var perUse = (long)Math.Round(priceOre / (decimal)uses, MidpointRounding.AwayFromZero);
        // Falls back to the floored division if the first uses − 1 uses would already exceed the
        // price, which keeps the last use from going negative. Example: 5 øre over 4 uses rounds
        // to 1 per use and 1·3 ≤ 5, so 1 is kept.
        return perUse * (uses - 1) <= priceOre ? perUse : priceOre / uses;
    }

    public static long ValuePerUseOre(ClipCard card) => ValuePerUseOre(card.PriceOre, card.Uses);

    /// <summary>
    /// Værdien af et klip: værdien pr. klip, men det sidste klip (ét tilbage før indløsningen) tager
    /// resten, så klippene tilsammen giver prisen.
    /// </summary>
    public static long KlipValueOre(long priceOre, int uses, int leftBefore) =>
        leftBefore == 1 && uses >= 1
            ? priceOre - ValuePerUseOre(priceOre, uses) * (uses - 1)
            : ValuePerUseOre(priceOre, uses);

    public static long KlipValueOre(ClipCard card, int leftBefore) =>
        KlipValueOre(card.PriceOre, card.Uses, leftBefore);

    /// <summary>
    /// Fordeler det dækkede beløb: klippets værdi (begrænset til det dækkede) trækkes fra, resten
    /// bliver rabat. <paramref name="klipValueOre"/> (mindst 0) er den forudbetalte værdi.
    /// </summary>
    public static KlipSplit Split(long unitPriceOre, long? maxValueOre, long klipValueOre)
    {
        var covered = CoveredValueOre(unitPriceOre, maxValueOre);
        // The deducted amount lies between 0 and covered, so the discount covered − minus is never
        // negative.
        var minus = Math.Clamp(klipValueOre, 0, covered);
        // PrepaidOre keeps the full use value (at least 0) even when the line covers less;
        // BreakageOre later compares this with the posted value.
        return new KlipSplit(minus, covered - minus, Math.Max(0, klipValueOre));
    }

    /// <summary>
    /// Kortets udestående værdi: hele prisen når intet er brugt, ellers de resterende klip hvor det
    /// sidste tager resten; 0 når intet er tilbage.
    /// </summary>
    public static long OutstandingOre(ClipCard card, int usesLeft)
    {
        if (usesLeft <= 0 || card.Uses <= 0)
        {
            return 0L;
        }
        // An unused card reports its exact price rather than summing the rounded use values.
        if (usesLeft >= card.Uses)
        {
            return card.PriceOre;
        }
        // Example: 1000 øre over 3 uses with 2 left gives 1·333 + 334 = 667.
        return (usesLeft - 1) * ValuePerUseOre(card) + KlipValueOre(card, 1);
    }

    /// <summary>
    /// Forskellen mellem den forudbetalte værdi og den bogførte værdi: positiv ved indløsning,
    /// negativ ved tilbageførsel, ellers 0.
    /// </summary>
    public static long BreakageOre(ClipCardUse u) =>
        u.PrepaidOre is not { } prepaid
            ? 0
            : u.Kind switch
            {
                ClipCardUseKinds.Redeem => Math.Max(0, prepaid - u.ValueOre),
                ClipCardUseKinds.Unredeem => -Math.Max(0, prepaid - u.ValueOre),
                _ => 0,
            };

    public static bool IsExpired(ClipCard card, DateTime nowUtc) =>
        card.ExpiresAt is { } e && e <= nowUtc;

    /// <summary>Forfaldsdato ved salget: salgsdatoen plus typens måneder; uden måneder = aldrig.</summary>
    public static DateTime? ExpiresAt(ClipCardType type, DateTime soldUtc) =>
        type.ExpiryMonths is { } months ? soldUtc.AddMonths(months) : null;

    /// <summary>
    /// Hvorfor et kort ikke kan indløses, som en kundevendt tekst — <c>null</c> når det er i orden.
    /// <paramref name="pending"/> er klip der allerede venter i salget.
    /// </summary>
    public static string? RedeemProblem(ClipCard? card, int usesLeft, DateTime nowUtc, int pending = 0)
    {
        // The order of the checks decides which text the customer sees when several apply:
        // missing, then cancelled, then expired, then used up.
        if (card is null)
        {
            return "Klippekortet findes ikke";
        }
        if (card.CancelledAt is not null)
        {
            return "Klippekortet er annulleret";
        }
        if (IsExpired(card, nowUtc))
        {
            return "Klippekortet er udløbet";
        }
        // Uses already queued in the current sale count as taken, so the same card cannot be
        // over-redeemed within one sale.
        if (usesLeft - pending <= 0)
        {
            return "Klippekortet er brugt op";
        }
        return null;
    }

    /// <summary>
    /// Et klip-id afledt deterministisk af kortets id (første og sidste byte vendt med en fast maske).
    /// </summary>
    public static Guid IssueUseId(Guid cardId)
    {
        var b = cardId.ToByteArray();
        // The same card id always gives the same use id, and the mapping can be reversed by
        // applying the same masks again.
        b[0] ^= 0x5A;
        b[15] ^= 0xA5;
        return new Guid(b);
    }

    /// <summary>Skærmteksten til restantallet.</summary>
    public static string LeftText(int usesLeft) =>
        usesLeft > 0 ? $"{usesLeft} tilbage" : "brugt op";
}
