/*
 * Describes a company's access role: a permission list plus discount caps, synced through
 * SyncEntity.
 */
using System;
using System.Collections.Generic;
using Pos.Domain.Enums;
using Pos.Domain.Security;

namespace Pos.Domain.Entities;

public class AccessRole : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string Name { get; set; } = "";
    public ClerkRole Kind { get; set; }
    public bool IsAdmin { get; set; }
    public bool IsBuiltIn { get; set; }
    public List<string> Permissions { get; set; } = new();
    public decimal? MaxDiscountPercent { get; set; }
    public string? DiscountLimitsJson { get; set; }
    public int SortOrder { get; set; }

    /// <summary>
    /// Delegates to DiscountLimits.Effective and passes both the JSON limits and the flat
    /// percentage cap.
    /// </summary>
    public DiscountLimits Limits() => DiscountLimits.Effective(DiscountLimitsJson, MaxDiscountPercent);

    /// <summary>
    /// Admin roles pass every check. Otherwise the name must appear in Permissions, compared
    /// case-sensitively.
    /// </summary>
    public bool Has(string permission) => IsAdmin || Permissions.Contains(permission);
}
