namespace Pos.Domain.Entities;

/// <summary>Where a waitlist entry came from.</summary>
public enum WaitlistSource
{
}
