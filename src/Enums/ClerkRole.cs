namespace Pos.Domain.Enums;

/// <summary>A clerk's built-in role.</summary>
public enum ClerkRole
{
    Clerk,
    Training,
    Manager,
    Owner,
}
