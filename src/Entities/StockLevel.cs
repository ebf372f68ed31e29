using System;

namespace Pos.Domain.Entities;

/// <summary>
/// Synced current quantity of one item in one shop, with the time of its last movement.
/// </summary>
public class StockLevel : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    public Guid ItemId { get; set; }
    public int Quantity { get; set; }
    public DateTime? LastMovementAt { get; set; }
}
