/*
 * Synced record of a colour formula made for a customer, optionally tied to an appointment. It
 * holds developer, processing minutes, notes and creator, and CreatedAt defaults to UTC now.
 */
using System;

namespace Pos.Domain.Entities;

public class ColourFormula : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid? AppointmentId { get; set; }
    public DateTime MadeAt { get; set; }
    public string? StaffName { get; set; }
    public string Formula { get; set; } = "";
    public string? Developer { get; set; }
    public int? ProcessingMin { get; set; }
    public string? Notes { get; set; }
    public string CreatedBy { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
