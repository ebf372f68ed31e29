/*
 * Holds remote screenshot requests for a till register. Each request tracks who asked, delivery
 * and answer times, status, the stored image with its type and size, a deletion deadline and a
 * view counter. Alongside them is each company's switch for blocking screenshots.
 */
namespace Pos.Domain.Entities;

public class TillScreenshotRequest
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string RegisterId { get; set; } = "";
    public string? RegisterName { get; set; }
    public DateTime RequestedAt { get; set; }
    public string RequestedBy { get; set; } = "";
    public DateTime? DeliveredAt { get; set; }
    public DateTime? AnsweredAt { get; set; }
    public TillScreenshotStatus Status { get; set; }
    public string? Reason { get; set; }
    public string? ImageSealed { get; set; }
    public string? ContentType { get; set; }
    public int? ImageBytes { get; set; }
    public DateTime DeleteAfter { get; set; }
    public int ViewCount { get; set; }
}

public class TillSupportSettings
{
    public Guid CompanyId { get; set; }
    public bool ScreenshotsBlocked { get; set; }
    public string? UpdatedBy { get; set; }
    /// <summary>
    /// Starts as the UTC time the object is created, until a caller sets it.
    /// </summary>
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
