/*
 * Hashed token tied to one company, with its creator, its expiry and its first-use time. Company
 * is the navigation to that company.
 */
using System;

namespace Pos.Domain.Entities;

public class ImpersonationToken
{
    public Guid Id { get; set; }
    public string TokenHash { get; set; } = "";
    public Guid CompanyId { get; set; }
    public Company? Company { get; set; }
    public string CreatedBy { get; set; } = "";
    public string? CreatedByName { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime ExpiresAt { get; set; }
    public DateTime? UsedAt { get; set; }

    /// <summary>
    /// Usable only while unused and strictly before ExpiresAt.
    /// </summary>
    public bool IsUsable(DateTime now) => UsedAt == null && now < ExpiresAt;
}
