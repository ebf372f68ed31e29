namespace Pos.Domain.Enums;

/// <summary>How a tenant is billed.</summary>
public enum BillingModel
{
}
