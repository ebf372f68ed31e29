namespace Pos.Domain.Loyalty;

/// <summary>
/// En ordrelinje som loyalitetsberegningen ser den. `NetOre` er linjens
/// beløb efter rabat.
/// </summary>
public sealed record LoyaltyLine(
    string Key,
    Guid? ItemId,
    Guid? GroupId,
    int Qty,
    long UnitPriceOre,
    long DiscountOre,
    bool NoDiscount = false,
    bool IsPrepaid = false,
    bool IsReward = false,
    bool IsOption = false,
    bool HasOptions = false)
{
    /// <summary>
    /// Example: 3 × 2500 øre minus 500 discount gives 7000. Nothing stops a discount larger than
    /// the gross amount, which makes this negative.
    /// </summary>
    public long NetOre => (UnitPriceOre * Qty) - DiscountOre;
}

public readonly record struct LoyaltyUnits(long Units, long BasisOre);

public sealed record LoyaltyRewardPart(string Key, long DiscountOre, bool SplitOne);
