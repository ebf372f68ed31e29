using System;

namespace Pos.Domain.Entities;

/// <summary>
/// One stock change for an item in a shop: a signed delta, the resulting quantity, kind and reason,
/// optional transaction, register and stock count links, cost price, and who made it and when.
/// </summary>
public class StockMovement
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    public Guid ItemId { get; set; }
    public int Delta { get; set; }
    public int QuantityAfter { get; set; }
    public string Kind { get; set; } = "";
    public string? Reason { get; set; }
    public string? Note { get; set; }
    public string? SourceKey { get; set; }
    public string? TransId { get; set; }
    public string? RegisterId { get; set; }
    public Guid? StockCountId { get; set; }
    public long? CostPriceOre { get; set; }
    public DateTime At { get; set; } = DateTime.UtcNow;
    public string By { get; set; } = "";
}
