namespace Pos.Domain.Enums;

/// <summary>How a transaction's amount is to be read.</summary>
public enum AmountType
{
}
