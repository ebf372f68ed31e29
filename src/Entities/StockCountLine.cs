using System;

namespace Pos.Domain.Entities;

/// <summary>
/// One item's expected quantity in a stock count, with a nullable counted quantity.
/// </summary>
public class StockCountLine
{
    public Guid Id { get; set; }
    public Guid StockCountId { get; set; }
    public Guid ItemId { get; set; }
    public int ExpectedQty { get; set; }
    public int? CountedQty { get; set; }
}
