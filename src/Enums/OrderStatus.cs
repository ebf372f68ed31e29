namespace Pos.Domain.Enums;

/// <summary>Where a counter order stands.</summary>
public enum OrderStatus
{
}
