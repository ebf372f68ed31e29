namespace Pos.Domain.Diagnostics;

/// <summary>What the alert policy decided for a report.</summary>
public enum AlertDecision
{
    None,
    Send,
    Overflow,
}
