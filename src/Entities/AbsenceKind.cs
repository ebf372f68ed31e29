namespace Pos.Domain.Entities;

/// <summary>Why a staff member is absent.</summary>
public enum AbsenceKind
{
}
