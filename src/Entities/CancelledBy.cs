namespace Pos.Domain.Entities;

/// <summary>Who cancelled an appointment.</summary>
public enum CancelledBy
{
}
