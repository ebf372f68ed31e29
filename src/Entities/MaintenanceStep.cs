namespace Pos.Domain.Entities;

/// <summary>One named maintenance step and when it last ran and what it did.</summary>
public class MaintenanceStep
{
    /// <summary>
    /// Key names the step; DoneAt is overwritten on each run, so only the latest run is kept.
    /// </summary>
    public string Key { get; set; } = "";
    public DateTime DoneAt { get; set; } = DateTime.UtcNow;
    public string? Result { get; set; }
}
