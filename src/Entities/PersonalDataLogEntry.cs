using System.Text.Json.Serialization;

namespace Pos.Domain.Entities;

/// <summary>
/// The visible answer to "who had my number?".
///
/// This is not activity logging of staff work. It records the ACT OF LOOKING AT a customer's
/// personal details (and changing them), because the customer has a right to know that, not
/// just that someone was busy. It is deliberately separate from AuditLog:
///
///   - never truncated, even if retention of the general audit trail changes or is cleaned up;
///   - readable by the customer themselves under GDPR, where "what is logged" has a different
///     meaning from "what the operator chose to keep";
///   - keyed on the customer, so it can be fetched without paging through every shop's log.
///
/// Written on READS too — "Åben kundekort" and customer search — because most lookups never
/// become a sale, and a viewer who opens the card must still leave a trace.
/// </summary>
public class PersonalDataLogEntry
{
    /// <summary>
    /// Rows are written on reads as well as changes, so this table grows with every lookup.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>The customer whose details were touched. Null for an action on the register as
    /// a whole (e.g. the backup/erase screen).</summary>
    public Guid? CustomerId { get; set; }

    public DateTime At { get; set; } = DateTime.UtcNow;
    public string Actor { get; set; } = "";

    /// <summary>"view", "change", "back up", "erase" …</summary>
    public string Action { get; set; } = "";

    public string? Details { get; set; }
}
