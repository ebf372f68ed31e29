using System;
using System.Collections.Generic;
using System.Linq;

namespace Pos.Domain.Booking;

/// <summary>
/// En del av en förskottsbetalning: belopp i ören för en tjänst med en viss momssats.
/// </summary>
public sealed record PrepaymentPart(Guid ItemId, string Service, int VatRate, long AmountOre);

public sealed record PaymentQuote(OnlinePaymentMode Mode, long RequiredOre, long OptionalOre, IReadOnlyList<PrepaymentPart> Parts, long VisitOre)
{
    public bool Required => RequiredOre > 0;
    public bool CanPayOnline => RequiredOre > 0 || OptionalOre > 0;
}

/// <summary>
/// Beräknar vad som ska eller kan betalas online vid bokning enligt butikens
/// betalningspolicy, med heltalsaritmetik i ören.
/// </summary>
public static class PaymentPolicyCalculator
{
    /// <summary>
    /// <paramref name="lines"/> är bokningens rader i ordning. Ordningen avgör
    /// fördelningen av ett fast förskott över raderna så att det alltid blir helt
    /// täckt utan avrundningsrester.
    /// </summary>
    public static PaymentQuote Quote(BookingPaymentSettings settings, Guid shopId, IReadOnlyList<QuoteLine> lines)
    {
        var visit = lines.Sum(Gross);
        var policies = lines.Select(l => settings.PolicyFor(shopId, l.ItemId)).ToList();

        var perLine = new List<(QuoteLine Line, long Amount)>();   // required + prepayment
        for (var i = 0; i < lines.Count; i++)
        {
            var policy = policies[i];
            var gross = Gross(lines[i]);
            var amount = policy.Mode switch
            {
                OnlinePaymentMode.Full => gross,
                OnlinePaymentMode.Deposit when policy.DepositPercent is { } pct
                    => (long)Math.Round(gross * Math.Clamp(pct, 0, 100) / 100m, MidpointRounding.AwayFromZero),
                _ => 0L,   // Fast förskott hanteras nedan; övriga lägen har ingen obligatorisk del här
            };
            if (amount > 0) perLine.Add((lines[i], amount));
        }

        // Fast förskott: det största fasta beloppet bland raderna, högst deras sammanlagda
        // bruttobelopp, fördelas proportionellt mot radernas bruttobelopp.
        var fixedDeposits = lines.Select((l, i) => (Line: l, Policy: policies[i]))
            .Where(x => x.Policy.Mode == OnlinePaymentMode.Deposit && x.Policy.DepositPercent is null && x.Policy.DepositFixedOre is > 0)
            .ToList();
        if (fixedDeposits.Count > 0)
        {
            var basis = fixedDeposits.Sum(x => Gross(x.Line));
            // The largest fixed deposit applies once to the whole booking, not once per line, and
            // is capped at the gross of those lines. Example: fixed 500 and 300 on lines of 400
            // and 200 gives min(500, 600) = 500, split 333 and 167.
            var requested = Math.Min(fixedDeposits.Max(x => x.Policy.DepositFixedOre!.Value), basis);
            var split = Split(requested, fixedDeposits.Select(x => Gross(x.Line)).ToList());
            for (var i = 0; i < fixedDeposits.Count; i++)
                if (split[i] > 0) perLine.Add((fixedDeposits[i].Line, split[i]));
        }

        // The reported mode is the strongest one among the lines, in the order Full, Deposit,
        // Optional, None; ReservationFee is never chosen here and is only reported by its own
        // return below.
        var mode = policies.Any(p => p.Mode == OnlinePaymentMode.Full) ? OnlinePaymentMode.Full
            : policies.Any(p => p.Mode == OnlinePaymentMode.Deposit) ? OnlinePaymentMode.Deposit
            : policies.Any(p => p.Mode == OnlinePaymentMode.Optional) ? OnlinePaymentMode.Optional
            : OnlinePaymentMode.None;

        var required = perLine.Sum(r => r.Amount);
        // Any required amount wins over a reservation fee and over optional payment, so the fee
        // only applies when nothing else is required.
        if (required > 0)
            return new PaymentQuote(mode, required, 0, perLine.SelectMany(r => PartsOf(r.Line, r.Amount)).Where(p => p.AmountOre > 0).ToList(), visit);

        // Reservationsavgift: endast när inget annat måste betalas online; den högsta
        // avgiften bland raderna gäller.
        var fee = policies
            .Where(p => p.Mode == OnlinePaymentMode.ReservationFee && p.FeeOre is > 0)
            .Select(p => p.FeeOre!.Value).DefaultIfEmpty(0).Max();
        if (fee > 0)
        {
            // En rad utan koppling till någon tjänst, med momssats 25.
            return new PaymentQuote(OnlinePaymentMode.ReservationFee, fee, 0,
                [new PrepaymentPart(Guid.Empty, PaymentPolicy.ReservationFeeName, 25, fee)], visit);
        }

        // Optional payment offers the whole visit gross, split per VAT rate, and nothing is
        // required.
        if (mode == OnlinePaymentMode.Optional && visit > 0)
            return new PaymentQuote(mode, 0, visit, lines.SelectMany(l => PartsOf(l, Gross(l))).Where(p => p.AmountOre > 0).ToList(), visit);

        return new PaymentQuote(OnlinePaymentMode.None, 0, 0, [], visit);
    }

    // Bruttobelopp: pris plus valda tillval.
    static long Gross(QuoteLine l) => l.PriceOre + (l.Options?.Sum(o => o.PriceOre) ?? 0);

    // Delar per momssats: radens pris och tillvalen grupperas per momssats och beloppet fördelas proportionellt.

    static IEnumerable<PrepaymentPart> PartsOf(QuoteLine l, long amount)
    {
        var byVat = new[] { (Vat: l.VatRate, Price: l.PriceOre) }
            .Concat((l.Options ?? []).Select(o => (Vat: o.VatRate, Price: o.PriceOre)))
            .GroupBy(x => x.Vat).Select(g => (Vat: g.Key, Price: g.Sum(x => x.Price))).Where(x => x.Price > 0).OrderBy(x => x.Vat).ToList();
        // When no price component is positive, the whole amount becomes one part at the line's own
        // VAT rate, so the amount is never dropped.
        if (byVat.Count == 0) { yield return new PrepaymentPart(l.ItemId, l.Name, l.VatRate, amount); yield break; }
        var split = Split(amount, byVat.Select(x => x.Price).ToList());
        for (var i = 0; i < byVat.Count; i++) yield return new PrepaymentPart(l.ItemId, l.Name, byVat[i].Vat, split[i]);
    }

    // Dela ett belopp proportionellt mot vikterna i hela ören: resten läggs på delarna
    // med störst rest ("largest remainder"), vid lika rest den första. Utan positiva
    // vikter hamnar hela beloppet på första delen.
    public static List<long> Split(long amount, IReadOnlyList<long> weights)
    {
        var result = weights.Select(_ => 0L).ToList();
        var total = weights.Where(w => w > 0).Sum();
        if (amount == 0 || weights.Count == 0) return result;
        // Weights are all zero or negative here, so the whole amount goes to index 0 even when
        // that weight is itself zero or negative.
        if (total <= 0) { result[0] = amount; return result; }
        // Splitting is done on the absolute value and the sign put back at the end, so negative
        // amounts such as refunds or settlement rows split the same way as positive ones.
        var sign = Math.Sign(amount);
        var abs = Math.Abs(amount);
        var rems = new List<(int I, decimal R)>();
        var assigned = 0L;
        for (var i = 0; i < weights.Count; i++)
        {
            if (weights[i] <= 0) continue;
            var exact = (decimal)abs * weights[i] / total;
            var floor = (long)Math.Floor(exact);
            result[i] = floor; assigned += floor;
            rems.Add((i, exact - floor));
        }
        // Hands out the öre left after flooring, one each, largest remainder first and lower index
        // on ties; abs - assigned is below the count of positive weights, so no part gets more
        // than one extra. Example: 100 over weights 1,1,1 floors to 33,33,33 and the first part
        // gets the extra öre, giving 34,33,33.
        foreach (var (i, _) in rems.OrderByDescending(r => r.R).ThenBy(r => r.I).Take((int)(abs - assigned))) result[i]++;
        return result.Select(x => x * sign).ToList();
    }

    /// <summary>Fördela en återbetalning proportionellt över de ursprungliga delarna, i hela ören.</summary>
    public static List<PrepaymentPart> RefundParts(IReadOnlyList<PrepaymentPart> parts, long refundOre)
    {
        var split = Split(refundOre, parts.Select(p => p.AmountOre).ToList());
        // Parts whose share rounds to zero are dropped, so the result can have fewer entries than
        // the input.
        return parts.Select((p, i) => p with { AmountOre = split[i] }).Where(p => p.AmountOre != 0).ToList();
    }

    // Platform fee from an allocated order part, rounded to whole ören and never above that part.
    public static long PlatformFee(long amountOre, int basisPoints, long fixedOre)
    {
        if (amountOre <= 0) return 0;
        // Basis points are clamped to 0..10000, so the percentage part never goes above the
        // amount; the fixed part is added after rounding.
        var raw = (decimal)amountOre * Math.Clamp(basisPoints, 0, 10_000) / 10_000m;
        // Clamping keeps the fee between 0 and the part it is taken from, even when the fixed fee
        // alone is larger.
        return Math.Clamp((long)Math.Round(raw, MidpointRounding.AwayFromZero) + Math.Max(0L, fixedOre), 0L, amountOre);
    }
}

public static class PrepaymentLineKinds
{
    public const string Prepayment = "prepayment";
    public const string Refund = "prepaymentRefund";
    // Vid bokningens stängning kopplas sparad inbetalning mot det riktiga köpet.
    public const string Settled = "prepaymentSettled";
    // Reservationsavgift och dess återbetalning.
    public const string Fee = "reservationFee";
    public const string FeeRefund = "reservationFeeRefund";
    // Avgift vid sen avbokning och dess återbetalning.
    public const string CancelFee = "cancelFee";
    public const string CancelFeeRefund = "cancelFeeRefund";

    // Returnerar typen om den är en känd radtyp (förskott, klippkort, presentkort,
    // kortavgift eller reklamation), annars null.
    public static string? Normalize(string? kind) =>
        kind is not null && (All.Contains(kind) || Pos.Domain.ClipCards.ClipCardLineKinds.All.Contains(kind)
            || Pos.Domain.GiftCards.GiftCardLineKinds.All.Contains(kind) || kind == "cardSurcharge"
            || Orders.ClaimLineKinds.All.Contains(kind)) ? kind : null;
    public static readonly IReadOnlySet<string> All = new HashSet<string>(StringComparer.Ordinal)
    { Prepayment, Refund, Settled, Fee, FeeRefund, CancelFee, CancelFeeRefund };
}

public static class PrepaymentSettlement
{
    // Förbetalda belopp är negativa. Överstiger de de övriga radernas summa kapas de
    // proportionellt till den, och underskottet returneras.
    public static (List<long> Parts, long Shortfall) Cap(IReadOnlyList<long> prepaid, long otherOre)
    {
        var total = prepaid.Sum();
        var wanted = Math.Max(0L, otherOre);
        // The prepaid rows are returned unchanged when their magnitude fits within the other rows;
        // a negative otherOre counts as zero.
        if (-total <= wanted) return (prepaid.ToList(), 0);
        // Weights are the absolute prepaid amounts and the amount is -wanted, so the capped parts
        // stay negative and add up exactly to -wanted. Example: prepaid -300,-100 with 200 other
        // gives -150,-50 and a shortfall of 200.
        return (PaymentPolicyCalculator.Split(-wanted, prepaid.Select(p => Math.Abs(p)).ToList()), -total - wanted);
    }
}
