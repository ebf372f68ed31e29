/*
 * A company clerk identified by EmpId, with a PIN hash, an optional password hash, a ClerkRole and
 * an optional role id. It is synced through SyncEntity.
 */
using System;
using Pos.Domain.Enums;

namespace Pos.Domain.Entities;

public class Clerk : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string EmpId { get; set; } = "";
    public string Name { get; set; } = "";
    public string PinHash { get; set; } = "";
    public string? PasswordHash { get; set; }
    public ClerkRole Role { get; set; }
    public Guid? RoleId { get; set; }
    public bool IsActive { get; set; } = true;
}
