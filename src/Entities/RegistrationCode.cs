/*
 * Code for registering a register into a shop, valid until ExpiresAt. Once used, it records the
 * register id, and TargetRegisterId can name a register in advance.
 */
using System;

namespace Pos.Domain.Entities;

public class RegistrationCode
{
    public Guid Id { get; set; }
    public string Code { get; set; } = "";
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime ExpiresAt { get; set; }
    public DateTime? UsedAt { get; set; }
    public string? RegisterId { get; set; }
    public string? CreatedBy { get; set; }
    public string? TargetRegisterId { get; set; }

    /// <summary>
    /// Usable only while unused and strictly before ExpiresAt.
    /// </summary>
    public bool IsUsable(DateTime now) => UsedAt == null && now < ExpiresAt;
}
