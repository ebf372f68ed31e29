namespace Pos.Domain.Enums;

/// <summary>What a printer is used for.</summary>
public enum PrinterRole
{
    Receipt,
    Tag,
    Workshop,
}
