namespace Pos.Domain.Accounting;

/// <summary>En udgiftskonto til udlægs-/kasseudgiftsbilag – nummer, navn og evt. momskode.</summary>
public sealed record ExpenseAccount(int Number, string Name, string? VatCode = null);
