using System.Text.Json.Serialization;

namespace Pos.Domain.Loyalty;

/// <summary>
/// Loyalitetsprogram: hvad der tæller, hvor mange der skal til, og hvad medlemmet får.
/// Sælger og server bruger samme kode, så optjening, belønning og reversering regnes ens.
/// </summary>
public sealed class LoyaltyProgram
{
    /// <summary>
    /// These strings are the serialized JSON values; renaming one breaks stored programs and the
    /// switches in LoyaltyEngine.
    /// </summary>
    public const string CountVisits = "visits";
    public const string CountItems = "items";
    public const string CountAmount = "amount";

    public const string RewardFreeItem = "freeItem";
    /// <summary>
    /// RewardAmountOff shares the value "amount" with CountAmount; they live in different
    /// properties and must not be compared across them.
    /// </summary>
    public const string RewardAmountOff = "amount";
    public const string RewardPercentOff = "percent";

    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    /// <summary>visits · items · amount.</summary>
    [JsonPropertyName("counter")]
    public string Counter { get; set; } = CountVisits;

    /// <summary>
    /// Varegrupper, hvis varer tæller. Tom sammen med <see cref="ItemIds"/>: alle varer tæller.
    /// </summary>
    [JsonPropertyName("groupIds")]
    public List<Guid> GroupIds { get; set; } = [];

    /// <summary>Eller specifikke varer.</summary>
    [JsonPropertyName("itemIds")]
    public List<Guid> ItemIds { get; set; } = [];

    /// <summary>Varegrupper, der aldrig tæller her.</summary>
    [JsonPropertyName("excludedGroupIds")]
    public List<Guid> ExcludedGroupIds { get; set; } = [];

    /// <summary>Hvor mange der skal til (antal eller beløb).</summary>
    [JsonPropertyName("threshold")]
    public int Threshold { get; set; } = 10;

    /// <summary>Hvis tælleren er <see cref="CountAmount"/>: point pr. krone.</summary>
    [JsonPropertyName("pointsPerKrone")]
    public decimal PointsPerKrone { get; set; } = 1;

    /// <summary>Mindste beløb, et besøg skal nå for at tælle.</summary>
    [JsonPropertyName("minSpend")]
    public decimal MinSpend { get; set; }

    [JsonPropertyName("reward")]
    public string Reward { get; set; } = RewardFreeItem;

    /// <summary>Hvis belønningen er en gratis vare: hvilken (tom: den billigste tællende vare i kurven).</summary>
    [JsonPropertyName("rewardItemId")]
    public Guid? RewardItemId { get; set; }

    /// <summary>Hvis belønningen er et beløb hhv. en procent, der trækkes på de berørte linjer.</summary>
    [JsonPropertyName("rewardAmount")]
    public decimal RewardAmount { get; set; }

    [JsonPropertyName("rewardPercent")]
    public decimal RewardPercent { get; set; }

    /// <summary>Butikker programmet gælder i — tom betyder alle.</summary>
    [JsonPropertyName("shopIds")]
    public List<Guid> ShopIds { get; set; } = [];

    [JsonPropertyName("validFrom")]
    public DateTime? ValidFrom { get; set; }

    [JsonPropertyName("validTo")]
    public DateTime? ValidTo { get; set; }

    /// <summary>Måneders inaktivitet, før medlemmets point bortfalder. Null: ingen udløb.</summary>
    [JsonPropertyName("expiryMonths")]
    public int? ExpiryMonths { get; set; }

    [JsonPropertyName("allowAnonymous")]
    public bool AllowAnonymous { get; set; }

    [JsonPropertyName("active")]
    public bool Active { get; set; } = true;

    // --- Afledte egenskaber -------------------------------------------------

    public bool IsPoints => Counter == CountAmount;
    /// <summary>
    /// Decimal kroner are converted to øre here; the engine only works in øre.
    /// </summary>
    public long MinSpendOre => Money.FromDecimal(MinSpend);
    public long RewardAmountOre => Money.FromDecimal(RewardAmount);

    public bool AppliesToShop(Guid? shopId)
        => ShopIds.Count == 0 || (shopId is { } s && ShopIds.Contains(s));

    /// <summary>
    /// ValidTo is exclusive and ValidFrom inclusive, both compared in local time.
    /// </summary>
    public bool IsEarningAt(DateTime localNow, Guid? shopId)
        => Active && AppliesToShop(shopId)
           && (ValidFrom is not { } from || localNow >= from)
           && (ValidTo is not { } to || localNow < to);

    /// <summary>
    /// Redemption ignores ValidTo, so balances earned stay redeemable after the earning period
    /// ends.
    /// </summary>
    public bool IsRedeemableAt(DateTime localNow, Guid? shopId)
        => Active && AppliesToShop(shopId) && (ValidFrom is not { } from || localNow >= from);

    /// <summary>Enhedens navn: "stempel"/"stempler" eller "point".</summary>
    public string UnitName(long n) => IsPoints
        ? "point"
        : Math.Abs(n) == 1 ? "stempel" : "stempler";

    /// <summary>"7 af 10 stempler" — og "– belønning klar", når det er nået.</summary>
    public string StatusText(long balance)
    {
        string txt = $"{balance} af {Threshold} {UnitName(Threshold)}";
        // The integer division matches RewardsFor; a threshold of zero or less shows no ready
        // rewards instead of dividing by zero.
        long ready = Threshold > 0 ? balance / Threshold : 0;
        return ready switch
        {
            <= 0 => txt,
            1 => txt + " – belønning klar",
            _ => txt + $" – {ready} belønninger klar"
        };
    }

    /// <summary>Hvad medlemmet får — fx "gratis t-shirt", med varens navn.</summary>
    public string RewardText(string? rewardItemName = null) => Reward switch
    {
        RewardFreeItem => "gratis " + (rewardItemName is { Length: > 0 } n ? n : "vare"),
        RewardAmountOff => Money.FormatDkk(RewardAmountOre) + " rabat",
        RewardPercentOff => $"{RewardPercent:0.##} % rabat",
        _ => Reward
    };

    /// <summary>Rabatlinjens tekst på kvittering og i kurven.</summary>
    public string DiscountLabel => Reward switch
    {
        RewardFreeItem => Name + ": gratis",
        RewardAmountOff => Name + ": " + Money.FormatDkk(RewardAmountOre),
        RewardPercentOff => $"{Name}: {RewardPercent:0.##} %",
        _ => Name
    };

    /// <summary>
    /// Anslået rabat i procent: belønningens værdi ÷ det, der skal købes for at opnå den.
    /// For et point-program: tærskel ÷ point pr. krone; ellers tærskel × typisk stykpris.
    /// Ved en gratis vare i et antalsprogram regnes den gratis vare med i kurven.
    /// Null, når tallet ikke kan regnes.</summary>
    public decimal? EffectiveRebatePercent(long typicalUnitOre, long rewardValueOre)
    {
        if (Threshold <= 0 || rewardValueOre <= 0) return null;
        // A points program needs Threshold/PointsPerKrone kroner, e.g. 100 points at 2 per krone
        // is 5000 øre. Otherwise the spend is threshold × the typical unit price.
        decimal spendOre = Counter == CountAmount && PointsPerKrone > 0
            ? Threshold / PointsPerKrone * 100m
            : typicalUnitOre > 0 ? Threshold * (decimal)typicalUnitOre : 0;
        if (spendOre <= 0) return null;
        // For a free item in a count program the free item is part of the basket. With 10 × 3000
        // øre and a 3000 reward, that gives 3000×100/33000 ≈ 9.1 %.
        decimal basket = Reward == RewardFreeItem && Counter != CountAmount
            ? spendOre + rewardValueOre
            : spendOre;
        return Math.Round(rewardValueOre * 100m / basket, 1);
    }


    /// <summary>
    /// These lists give the accepted values in display order; the engine's default branches handle
    /// anything else.
    /// </summary>
    public static readonly IReadOnlyList<string> Counters = [CountVisits, CountItems, CountAmount];
    public static readonly IReadOnlyList<string> Rewards = [RewardFreeItem, RewardAmountOff, RewardPercentOff];
}
