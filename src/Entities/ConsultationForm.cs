/*
 * A signed consultation form for a customer, built from a specific template version and stored
 * with its sealed content and a content hash. SupersedesId and SupersededById link a replaced form
 * to its successor. DeletedAt and DeleteReason record a deletion.
 */
using System;

namespace Pos.Domain.Entities;

public class ConsultationForm
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid? AppointmentId { get; set; }
    public Guid TemplateId { get; set; }
    public int TemplateVersion { get; set; }
    public string Title { get; set; } = "";
    public string? ContentSealed { get; set; }
    public string ContentHash { get; set; } = "";
    public string Channel { get; set; } = "kasse";
    public DateTime SignedAt { get; set; }
    public string SignedWhere { get; set; } = "";
    public string CreatedBy { get; set; } = "";
    public Guid? SupersedesId { get; set; }
    public Guid? SupersededById { get; set; }
    public DateTime? SupersededAt { get; set; }
    public DateTime? DeletedAt { get; set; }
    public string? DeleteReason { get; set; }
}
