namespace Pos.Domain.Cash;

/// <summary>The kind of a cash movement in or out of the drawer.</summary>
public enum CashMovementKind
{
}
