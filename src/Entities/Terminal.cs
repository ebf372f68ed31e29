namespace Pos.Domain.Entities;

/// <summary>The card terminal of a register.</summary>
public class Terminal
{
}
