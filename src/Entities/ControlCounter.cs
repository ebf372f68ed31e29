namespace Pos.Domain.Entities;

/// <summary>
/// A named control counter and its current value.
/// </summary>
public class ControlCounter
{
    public string Name { get; set; } = "";
    /// <summary>
    /// Read and advanced by name.
    /// </summary>
    public long Value { get; set; }
}
