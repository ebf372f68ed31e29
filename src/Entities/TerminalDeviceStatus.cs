namespace Pos.Domain.Entities;

/// <summary>The pairing state of a terminal device.</summary>
public enum TerminalDeviceStatus
{
    Paired,
    Revoked,
}
