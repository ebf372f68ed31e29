/*
 * One message on a support case, with time, author, kind and text, plus an optional delivery note.
 */
using System;
using Pos.Domain.Support;

namespace Pos.Domain.Entities;

public class SupportCaseMessage
{
    public Guid Id { get; set; }
    public Guid CaseId { get; set; }
    public DateTime At { get; set; }
    public string Author { get; set; } = "";
    public SupportMessageKind Kind { get; set; }
    public string Text { get; set; } = "";
    public string? DeliveryNote { get; set; }
}
