namespace Pos.Domain.Entities;

/// <summary>The supplier of a card terminal.</summary>
public enum TerminalSupplier
{
    Verifone,
    S5,
    Sunmi,
}
