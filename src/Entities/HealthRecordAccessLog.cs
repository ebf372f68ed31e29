/*
 * Log entry for an access to a customer's health data: when, who, which action, where, and
 * optional details.
 */
using System;

namespace Pos.Domain.Entities;

public class HealthRecordAccessLog
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid CustomerId { get; set; }
    public DateTime At { get; set; }
    public string Actor { get; set; } = "";
    public string Action { get; set; } = "";
    public string Where { get; set; } = "";
    public string? Details { get; set; }
}
