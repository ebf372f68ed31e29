using System;
using System.Collections.Generic;

namespace Pos.Domain.Support;

/// <summary>
/// Request body for creating a support case. Mirrors the creation entry on the clerk's phone in every
/// visible field (description, category, callback, screenshot). Setup is the clerk-chosen
/// terminal/printer/scanner/version snapshot, stored in the case header as terminal context. LogTail is
/// the tail of the local log file; the user opts in per submission.
/// ScreenshotBase64 = null → the clerk skipped the screenshot.
/// </summary>
public sealed record SupportCaseCreateRequest
{
    /// <summary>
    /// Identifies the case on the submitting side; the created result carries a Duplicate flag, so
    /// a resend with the same id can be reported as a repeat.
    /// </summary>
    public Guid ClientId { get; init; }
    public string Category { get; init; }
    public string Description { get; init; }
    public string? CallbackPhone { get; init; }
    public string ClerkName { get; init; }
    public string AppVersion { get; init; }
    public string Platform { get; init; }
    /// <summary>
    /// Nullable so a client that sends no creation time can be told apart from one that does.
    /// </summary>
    public DateTime? CreatedAt { get; init; }
    public TillSetupSnapshot? Setup { get; init; }
    public string? LogTail { get; init; }
    /// <summary>
    /// Null means the clerk skipped the screenshot; the content type below describes these bytes
    /// once decoded.
    /// </summary>
    public string? ScreenshotBase64 { get; init; }
    public string? ScreenshotContentType { get; init; }
}

/// <summary>
/// Duplicate is true when the case already existed, in which case Id and Number refer to that case.
/// </summary>
public sealed record SupportCaseCreatedDto(Guid Id, int Number, string NumberText, bool Duplicate);

public sealed record SupportCaseMessageDto(
    DateTime At,
    SupportMessageKind Kind,
    string? Author,
    string Text
);

/// <summary>
/// ClientId is nullable, unlike the request, so cases that carry no client id can still be
/// returned.
/// </summary>
public sealed record SupportCaseDto(
    Guid Id,
    Guid? ClientId,
    int Number,
    string NumberText,
    string? Category,
    SupportCaseStatus Status,
    string StatusText,
    DateTime CreatedAt,
    DateTime UpdatedAt,
    string Description,
    List<SupportCaseMessageDto> Messages
);
