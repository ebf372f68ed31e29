/*
 * Synced link from a shop, optionally one register, and a printer role to a printer id.
 */
using System;

namespace Pos.Domain.Entities;

public class PrinterAssignment : SyncEntity
{
    public Guid Id { get; set; }
    public Guid ShopId { get; set; }
    public string? RegisterId { get; set; }
    public string Role { get; set; } = "receipt";
    public Guid? PrinterId { get; set; }
    public string? UpdatedBy { get; set; }
}
