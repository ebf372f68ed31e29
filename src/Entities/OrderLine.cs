/*
 * One priced line of an order, with long Ore amounts, a quantity, a VAT rate defaulting to 25, and
 * an optional discount with preset and campaign links.
 */
namespace Pos.Domain.Entities;

public class OrderLine
{
    public Guid Id { get; set; }
    public Guid OrderId { get; set; }
    public int LineNo { get; set; }
    public Guid? ItemId { get; set; }
    public string? Sku { get; set; }
    public string ItemName { get; set; } = "";
    public long UnitPriceOre { get; set; }
    public int Qty { get; set; } = 1;
    public int VatRate { get; set; } = 25;
    public string? Note { get; set; }
    public int TagCount { get; set; } = 0;
    public long DiscountOre { get; set; }
    public string? DiscountKind { get; set; }
    public string? DiscountLabel { get; set; }
    /// <summary>
    /// Gross amount before discount. For example, UnitPriceOre 4950 and Qty 3 give 14850.
    /// </summary>
    public long LineTotalOre => UnitPriceOre * Qty;
    /// <summary>
    /// DiscountOre is subtracted once for the whole line, not per unit. For example, 14850 minus
    /// 1000 gives 13850.
    /// </summary>
    public long LineNetOre => LineTotalOre - DiscountOre;

    // Tracking fields
    public string? DiscountCategory { get; set; }
    public Guid? DiscountPresetId { get; set; }          // link to source preset
    public Guid? CampaignId { get; set; }                // if part of a campaign

    public string? Condition { get; set; }
}
