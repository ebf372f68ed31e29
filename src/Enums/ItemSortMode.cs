namespace Pos.Domain.Enums;

/// <summary>The order a group's items are listed in.</summary>
public enum ItemSortMode
{
}
