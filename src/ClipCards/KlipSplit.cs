namespace Pos.Domain.ClipCards;

/// <summary>
/// Opdelingen af det dækkede beløb: det fratrukne klipbeløb, den resterende rabat og den
/// forudbetalte værdi (<paramref name="PrepaidOre"/>).
/// </summary>
public sealed record KlipSplit(long MinusOre, long DiscountOre, long PrepaidOre);
