namespace Pos.Domain.Entities;

/// <summary>
/// One recorded bulk edit of catalogue items, with snapshots so it can be undone.
/// </summary>
public class CatalogBulkEdit
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string UserName { get; set; } = "";
    public string Summary { get; set; } = "";
    public int ItemCount { get; set; }
    /// <summary>JSON array of the edited items' prior state.</summary>
    public string SnapshotsJson { get; set; } = "[]";
    /// <summary>
    /// Null while the edit is still in force.
    /// </summary>
    public DateTime? UndoneAt { get; set; }
    public string? UndoneBy { get; set; }
}
