/*
 * Editable note about a customer's treatment, optionally tied to an appointment, with a deletion
 * flag. Version starts at 1, and both the creator and the last editor are kept.
 */
using System;

namespace Pos.Domain.Entities;

public class TreatmentNote
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid? AppointmentId { get; set; }
    public string Text { get; set; } = "";
    public int Version { get; set; } = 1;
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string CreatedBy { get; set; } = "";
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string UpdatedBy { get; set; } = "";
}
