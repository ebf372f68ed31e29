namespace Pos.Domain.Enums;

/// <summary>The kind of a non-transaction register event.</summary>
public enum EventType
{
    LogIn,
    LogOut,
    Z,
    Total,
    CashIn,
    CashOut,
    System,
}
