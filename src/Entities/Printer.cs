namespace Pos.Domain.Entities;

/// <summary>A printer of a shop.</summary>
public class Printer
{
}
