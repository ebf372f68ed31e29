namespace Pos.Domain.Support;

/// <summary>The kind of a message on a support case.</summary>
public enum SupportMessageKind
{
}
