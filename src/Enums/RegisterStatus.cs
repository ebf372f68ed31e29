namespace Pos.Domain.Enums;

/// <summary>A register's pairing state.</summary>
public enum RegisterStatus
{
}
