namespace Pos.Domain.Entities;

/// <summary>What a customer's consent is given for.</summary>
public enum ConsentPurpose
{
}
