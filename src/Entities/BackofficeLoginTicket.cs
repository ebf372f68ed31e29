/*
 * Single-use login ticket that carries a clerk's and a register's identity. It is stored by token
 * hash and expires at ExpiresAt.
 */
using System;

namespace Pos.Domain.Entities;

public class BackofficeLoginTicket
{
    public Guid Id { get; set; }
    public string TokenHash { get; set; } = "";
    public Guid CompanyId { get; set; }
    public Guid ClerkId { get; set; }
    public string ClerkName { get; set; } = "";
    public string ClerkEmpId { get; set; } = "";
    public string RegisterId { get; set; } = "";
    public string? RegisterName { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime ExpiresAt { get; set; }
    public DateTime? UsedAt { get; set; }

    /// <summary>
    /// Usable only before first use and strictly before ExpiresAt. When now equals ExpiresAt, it
    /// already fails.
    /// </summary>
    public bool IsUsable(DateTime now) => UsedAt == null && now < ExpiresAt;
}
