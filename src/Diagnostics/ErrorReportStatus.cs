namespace Pos.Domain.Diagnostics;

/// <summary>Where the handling of an error report stands.</summary>
public enum ErrorReportStatus
{
}
