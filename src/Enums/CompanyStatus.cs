namespace Pos.Domain.Enums;

/// <summary>A tenant's account state.</summary>
public enum CompanyStatus
{
    Active,
    Trial,
    Suspended,
}
