namespace Pos.Domain.Support;

/// <summary>
/// Sent when a screenshot request is declined.
/// TimedOut is true when the dialog expired instead of being declined by the user.
/// </summary>
public sealed record ScreenshotDeclineRequest(bool TimedOut = false, string? Reason = null);
