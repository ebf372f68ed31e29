namespace Pos.Domain.Entities;

/// <summary>Where a remote screenshot request stands.</summary>
public enum TillScreenshotStatus
{
}
