namespace Pos.Domain.Cash;

/// <summary>What a cash count was made for.</summary>
public enum CashCountKind
{
}
