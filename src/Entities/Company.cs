/*
 * Tenant company record with contact details, plan, register limit, trial and suspension state,
 * and billing settings. It also holds the next order number counter. The two helpers derive
 * whether the company may operate and whether its trial has lapsed.
 */
using System;
using Pos.Domain.Enums;

namespace Pos.Domain.Entities;

public class Company
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string Cvr { get; set; } = "";
    public string? Address { get; set; }
    public string? PostalCode { get; set; }
    public string? City { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public CompanyStatus Status { get; set; }
    public string? Plan { get; set; }
    public int MaxRegisters { get; set; }
    public string? ContactName { get; set; }
    public string? ContactEmail { get; set; }
    public string? ContactPhone { get; set; }
    public string? Notes { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? SuspendedAt { get; set; }
    public long NextOrderNo { get; set; } = 1;
    public string DbName { get; set; } = "";
    public string BranchType { get; set; } = "";
    public bool BookingPilot { get; set; }
    public DateTime? TrialEndsAt { get; set; }

    public bool BillingConfigured { get; set; }
    public BillingModel BillingModel { get; set; }
    public decimal BillingPercent { get; set; }
    public long BillingMinimumOre { get; set; }
    public long BillingFixedMonthlyOre { get; set; }
    public BillingBasis BillingBasis { get; set; }
    public long BillingRegisterFeeOre { get; set; }
    public string? DineroContactGuid { get; set; }

    /// <summary>
    /// Only Suspended blocks operation. Trial and every other status count as operational, even
    /// after the trial has expired.
    /// </summary>
    public bool IsOperational => Status != CompanyStatus.Suspended;

    /// <summary>
    /// True only for Trial status with a set end strictly before utcNow. A trial with no
    /// TrialEndsAt never expires here.
    /// </summary>
    public bool IsTrialExpired(DateTime utcNow) =>
        Status == CompanyStatus.Trial && TrialEndsAt is { } end && end < utcNow;
}
