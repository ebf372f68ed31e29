/*
 * A customer's health answers, stored as four yes/no flags and a note. It also holds the consent
 * text version, consent time, update timestamps, editor and a Version number.
 */
using System;

namespace Pos.Domain.Entities;

public class HealthRecord
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid CustomerId { get; set; }
    public bool Allergy { get; set; }
    public bool SkinCondition { get; set; }
    public bool Medication { get; set; }
    public bool Pregnancy { get; set; }
    public string? Note { get; set; }
    public string ConsentTextVersion { get; set; } = "";
    public DateTime ConsentAt { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public string UpdatedBy { get; set; } = "";
    public int Version { get; set; }
}
