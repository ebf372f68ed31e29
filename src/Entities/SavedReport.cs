namespace Pos.Domain.Entities;

/// <summary>
/// A report definition someone answered once and would rather not rebuild: which dates,
/// which day-part, which bucket, which breakdown.
///
/// Saved on the backoffice, per shop, because a report is a question about one shop's till.
/// The saved name doubles as the deep link — `oversigter/leveret?saved=rush-dag`.
///
/// `Shared` lets the owner put one on the whole shop.
///
/// Only the DEFINITION is kept, never an amount: a saved report that remembered its last
/// number would be showing un-booked data as fact the moment the till changes.
/// </summary>
public class SavedReport
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }

    /// <summary>The human name, which is also its URL. "Sidste mandag".</summary>
    public string Name { get; set; } = "";

    /// <summary>The whole filter set as the client built it. Opaque here on purpose:
    /// the client owns what a report CAN ask, the backend only stores and returns it.</summary>
    public string DefinitionJson { get; set; } = "{}";

    /// <summary>The signed-in backoffice user who created this — only they see it, unless
    /// <see cref="Shared"/>.</summary>
    public string OwnerEmail { get; set; } = "";

    /// <summary>Display name of the owner.</summary>
    public string OwnerName { get; set; } = "";

    /// <summary>
    /// False means only OwnerEmail sees the report.
    /// </summary>
    public bool Shared { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
