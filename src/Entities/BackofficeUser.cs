/*
 * Back-office login account with a password hash, a role defaulting to Staff, and optional
 * company, access role and shop scope links. New accounts start active with a UTC creation time.
 */
using System;
using Pos.Domain.Enums;

namespace Pos.Domain.Entities;

public class BackofficeUser
{
    public Guid Id { get; set; }
    public string Email { get; set; } = "";
    public string Name { get; set; } = "";
    public string PasswordHash { get; set; } = "";
    public UserRole Role { get; set; } = UserRole.Staff;
    public Guid? CompanyId { get; set; }
    public Guid? AccessRoleId { get; set; }
    public string? ShopScopeJson { get; set; }
    public string? Language { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
