namespace Pos.Domain.Security;

/// <summary>En rettighed som kan tildeles.</summary>
public sealed record PermissionInfo(
    string Key,
    string Label,
    string Group,
    string Area,
    bool   HasLimit = false);
