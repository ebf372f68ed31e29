/*
 * A numbered support case for a company with optional shop and register context. It holds the
 * reporter's contact details, app version, platform, setup JSON and log tail. It also holds an
 * optional sealed screenshot with its metadata, plus status, assignee and timestamps.
 */
using System;
using Pos.Domain.Support;

namespace Pos.Domain.Entities;

public class SupportCase
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public Guid CompanyId { get; set; }
    public string? CompanyName { get; set; }
    public Guid? ShopId { get; set; }
    public string? ShopName { get; set; }
    public string? RegisterId { get; set; }
    public string? RegisterName { get; set; }
    public Guid? ClientId { get; set; }
    /// <summary>
    /// Source defaults to "kasse" and Category to "andet" when not set.
    /// </summary>
    public string Source { get; set; } = "kasse";
    public string Category { get; set; } = "andet";
    public string Description { get; set; } = "";
    public string? CallbackPhone { get; set; }
    public string? ContactEmail { get; set; }
    public string? ClerkName { get; set; }
    public string? CreatedBy { get; set; }
    public string? AppVersion { get; set; }
    public string? Platform { get; set; }
    public string? SetupJson { get; set; }
    public string? LogTail { get; set; }
    public string? ScreenshotSealed { get; set; }
    public string? ScreenshotContentType { get; set; }
    public int? ScreenshotBytes { get; set; }
    public DateTime? ScreenshotDeletedAt { get; set; }
    public int ScreenshotViewCount { get; set; }
    public SupportCaseStatus Status { get; set; }
    public string? AssignedTo { get; set; }
    /// <summary>
    /// CreatedAt and UpdatedAt have no default, unlike most entities here, so callers must set
    /// them.
    /// </summary>
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public DateTime? SolvedAt { get; set; }
    public string? AlertNote { get; set; }
}
