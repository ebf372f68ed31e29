namespace Pos.Domain.Entities;

/// <summary>How many options of a group may be picked.</summary>
public enum OptionSelection
{
    Multiple,
    Single,
}
