/*
 * Synced record of a patch test given to a customer, with test time, product, notes, staff name
 * and creator. CreatedAt defaults to UTC now.
 */
using System;

namespace Pos.Domain.Entities;

public class PatchTest : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid CustomerId { get; set; }
    public DateTime TestedAt { get; set; }
    public string? Product { get; set; }
    public string? Notes { get; set; }
    public string? StaffName { get; set; }
    public string CreatedBy { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
