/*
 * Holds one screenshot request: its id and when it was requested.
 */
namespace Pos.Domain.Support;

public sealed record PullScreenshotRequestDto(Guid Id, DateTime RequestedAt);
