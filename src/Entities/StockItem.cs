using System;

namespace Pos.Domain.Entities;

/// <summary>
/// Per-company stock settings for one item: whether it is tracked, an optional cost price and
/// reorder level, and the last editor.
/// </summary>
public class StockItem
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ItemId { get; set; }
    public bool Tracked { get; set; }
    public long? CostPriceOre { get; set; }
    public int? ReorderLevel { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? UpdatedBy { get; set; }
}
