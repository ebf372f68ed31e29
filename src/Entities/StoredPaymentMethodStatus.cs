namespace Pos.Domain.Entities;

/// <summary>The state of a saved card.</summary>
public enum StoredPaymentMethodStatus
{
    Active,
}
