namespace Pos.Domain.Enums;

/// <summary>A backoffice user's role.</summary>
public enum UserRole
{
    Staff,
}
