namespace Pos.Domain.Enums;

/// <summary>What a tenant's billing is computed from.</summary>
public enum BillingBasis
{
}
