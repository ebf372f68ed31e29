namespace Pos.Domain.Entities;

/// <summary>
/// A manual cash movement recorded by the cashier. Amounts are integer øre.
/// </summary>
public class CashMovement
{
    public Guid Id { get; set; }
    public string RegisterId { get; set; } = "";
    public Domain.Cash.CashMovementKind Kind { get; set; }
    /// <summary>
    /// The sign of the movement comes from Kind, not from this amount.
    /// </summary>
    public long AmountOre { get; set; }
    /// <summary>Free text typed by the cashier.</summary>
    public string Reason { get; set; } = "";
    /// <summary>Device clock.</summary>
    public DateTime At { get; set; }
    /// <summary>Client-generated idempotency key.</summary>
    public string LocalId { get; set; } = "";
    /// <summary>The cashier who made the movement.</summary>
    public string EmpId { get; set; } = "";
    /// <summary>Server clock.</summary>
    public DateTime ReceivedAt { get; set; } = DateTime.UtcNow;
}
