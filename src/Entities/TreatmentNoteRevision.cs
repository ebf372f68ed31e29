/*
 * One saved version of a treatment note's text, keyed by NoteId and Version, with an action
 * defaulting to "create".
 */
using System;

namespace Pos.Domain.Entities;

public class TreatmentNoteRevision
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid NoteId { get; set; }
    public int Version { get; set; }
    public string Action { get; set; } = "create";
    public string Text { get; set; } = "";
    public DateTime At { get; set; } = DateTime.UtcNow;
    public string By { get; set; } = "";
}
