/*
 * Editable company template for consultation forms. It holds its fields as JSON, the consent text
 * and the service items it applies to, and Version starts at 1.
 */
using System;
using System.Collections.Generic;

namespace Pos.Domain.Entities;

public class ConsultationFormTemplate
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string Title { get; set; } = "";
    public string? Intro { get; set; }
    /// <summary>
    /// Defaults to an empty JSON array, so a new template starts with no fields.
    /// </summary>
    public string FieldsJson { get; set; } = "[]";
    public string ConsentText { get; set; } = "";
    public List<Guid> ServiceItemIds { get; set; } = new();
    /// <summary>
    /// Defaults to 12, and new templates also start online and active.
    /// </summary>
    public int ValidMonths { get; set; } = 12;
    public bool Online { get; set; } = true;
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
    public int Version { get; set; } = 1;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string UpdatedBy { get; set; } = "";
}
