namespace Pos.Domain.Entities;

/// <summary>Where a consent answer was given.</summary>
public enum ConsentSource
{
}
