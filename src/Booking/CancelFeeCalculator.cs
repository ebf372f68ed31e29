using Pos.Domain.Entities;

namespace Pos.Domain.Booking;

/// <summary>Honoring a card so no-shows can't walk for free: who decides whether we ask,
/// the rule's words on the page, and what is owed for a given absence. Pure functions of
/// the settings and lines handed in.</summary>
public static class CancelFeeCalculator
{
    /// <summary>The rule's words over the card form, with the version they are known by.</summary>
    public const string ConsentText =
        "Kortet gemmes hos Stripe og kan kun trækkes for udeblivelse eller "
      + "sen aflysning efter salonens betingelser.";
    /// <summary>
    /// Changing the consent text means changing this version too, so that saved consents can be
    /// told apart by the wording they agreed to.
    /// </summary>
    public const string ConsentVersion = "card-1";

    /// <summary>What a booking's services say. Per item; where several are booked, the most
    /// demanding rule wins — asking is cheap, collecting by accident is not.</summary>
    public static CardOnFileMode CardOnFile(
        BookingPaymentSettings settings, Guid shopId, IEnumerable<Guid> itemIds)
    {
        // An empty item list yields Forbidden; each item's own policy is looked up, so one Required item
        // makes the whole booking Required.
        var modes = itemIds.Select(i => settings.PolicyFor(shopId, i).CardOnFile).ToList();
        return modes.Contains(CardOnFileMode.Required) ? CardOnFileMode.Required
             : modes.Contains(CardOnFileMode.WhenNoPrepayment) ? CardOnFileMode.WhenNoPrepayment
             : CardOnFileMode.Forbidden;
    }

    /// <summary>Whether this booking actually saves a card: required always, when-no-deposit
    /// only when there is no deposit — paying already is consent enough.</summary>
    public static bool SavesCard(CardOnFileMode mode, bool prepaying) =>
        mode == CardOnFileMode.Required
     || (mode == CardOnFileMode.WhenNoPrepayment && !prepaying);

    /// <summary>What a no-show (or a late cancellation) owes: the strictest lines' amounts.
    /// A percentage above zero wins over an amount in øre; a percentage is of the booking's
    /// own total, read now. Clamped between zero and the booking's total.</summary>
    public static long Fee(
        BookingPaymentSettings settings, Guid shopId,
        IReadOnlyList<QuoteLine> lines, bool noShow)
    {
        // The total includes option prices; a null option list counts as zero. Example: a 40000
        // øre service plus a 5000 øre option gives 45000.
        var total = lines.Sum(l => l.PriceOre + (l.Options?.Sum(o => o.PriceOre) ?? 0));
        long fee = 0;
        foreach (var p in lines.Select(l => settings.PolicyFor(shopId, l.ItemId)))
        {
            var percent = noShow ? p.NoShowFeePercent : p.LateCancelFeePercent;
            var amountOre = noShow ? p.NoShowFeeOre : p.LateCancelFeeOre;
            // A percentage of zero or null falls back to the fixed amount; the percentage is
            // clamped to 0–100. Example: 50% of 45000 gives 22500, and 33% of 45001 rounds
            // 14850.33 to 14850.
            var lineFee = percent is > 0
                ? (long)Math.Round(total * Math.Clamp(percent.Value, 0, 100) / 100m,
                                   MidpointRounding.AwayFromZero)
                : amountOre ?? 0;
            // Taking the maximum across lines keeps only the strictest line's fee; fees are never
            // summed.
            fee = Math.Max(fee, lineFee);
        }
        // A negative configured amount becomes zero, and no fee can exceed what the booking costs.
        return Math.Clamp(fee, 0, Math.Max(0, total));
    }

    /// <summary>What a charge has to cover: this rule's amount less what earlier rules of the
    /// same case already kept. A different case pays its own amount — the rule owes per
    /// appointment, nothing transfers between two bookings.</summary>
    public static long Chargeable(long ruleOre, long keptOre) =>
        Math.Max(0, ruleOre - Math.Max(0, keptOre));
}
