namespace Pos.Domain.Entities;

/// <summary>An accounting console action — for the back office's audit trail.</summary>
public class AccountingLogEntry
{
    /// <summary>
    /// Log entries are written once per action; Success defaults to true, so a failed action must
    /// set it false explicitly.
    /// </summary>
    public Guid Id { get; set; }
    public DateTime At { get; set; } = DateTime.UtcNow;
    public string Actor { get; set; } = "";
    public string Action { get; set; } = "";
    /// Whatever the action concerned (customer, Z-report, voucher…), when there was one.
    public string? Target { get; set; }
    public bool Success { get; set; } = true;
    public string? Details { get; set; }
}
