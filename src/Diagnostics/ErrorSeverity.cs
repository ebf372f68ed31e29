namespace Pos.Domain.Diagnostics;

/// <summary>How serious a reported error is.</summary>
public enum ErrorSeverity
{
    Info,
    Warning,
    Error,
    Critical,
}
