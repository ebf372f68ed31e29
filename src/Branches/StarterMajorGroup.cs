namespace Pos.Domain.Branches;

/// <summary>A major group of a branch type's starter catalog, with the names of its groups.</summary>
public sealed record StarterMajorGroup(string Name, IReadOnlyList<string> Groups);
