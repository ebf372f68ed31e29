namespace Pos.Domain.Entities;

/// <summary>
/// One recorded catalogue import: exactly what the import created and touched, so
/// it can be undone as one unit. Created ids live in JSON; the changed-item list stores
/// snapshots, so undo also restores fields exactly as they were.
/// </summary>
public class ImportBatch
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string FileName { get; set; } = "";
    public string UserName { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>JSON array of the major group ids the import created.</summary>
    public string CreatedMajorGroupIdsJson { get; set; } = "[]";
    /// <summary>JSON array of the group ids the import created.</summary>
    public string CreatedGroupIdsJson { get; set; } = "[]";
    /// <summary>JSON array of the item ids the import created.</summary>
    public string CreatedItemIdsJson { get; set; } = "[]";
    /// <summary>JSON array of the items the import changed, with their prior state.</summary>
    public string UpdatedItemsJson { get; set; } = "[]";
    /// <summary>
    /// Counts of the import's outcome; skipped and failed rows leave no entries in the JSON lists.
    /// </summary>
    public int CreatedCount { get; set; }
    public int UpdatedCount { get; set; }
    public int SkippedCount { get; set; }
    public int ErrorCount { get; set; }
    /// <summary>
    /// Null while the import is still in force; UndoReport describes the result of the undo.
    /// </summary>
    public DateTime? UndoneAt { get; set; }
    public string? UndoneBy { get; set; }
    public string? UndoReport { get; set; }
}
