using System;
using System.Collections.Generic;

namespace Pos.Domain.Entities;

/// <summary>
/// A stock count session for one shop. It starts with Status "open", records who created and posted
/// it, and holds its count lines.
/// </summary>
public class StockCount
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    public string Status { get; set; } = "open";
    public string? Note { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string CreatedBy { get; set; } = "";
    public DateTime? PostedAt { get; set; }
    public string? PostedBy { get; set; }
    public List<StockCountLine> Lines { get; set; } = new();
}
