namespace Pos.Domain.ClipCards;

/// <summary>
/// Read models for clip cards. Pure data.
/// </summary>
public sealed record ClipCardDto(Guid Id, string Number, Guid TypeId, string TypeName,
    Guid? ItemId, long PriceOre, int Uses, int VatRate, long? MaxValueOre,
    DateTime SoldAt, string SoldTransId, string RegisterId,
    DateTime? ExpiresAt, DateTime? CancelledAt, long Version);

/// <summary>One use of a clip card (immutable log row).</summary>
public sealed record ClipCardUseDto(Guid Id, string CardNumber, string Kind,
    int Uses, long ValueOre, DateTime At, string TransId, string RegisterId,
    string Source, bool Offline, bool OverUse, long Version);

/// <summary>Result of looking up / validating a clip card.</summary>
public sealed class ClipCardStatusDto
{
    public bool Found { get; set; }
    public ClipCardDto? Card { get; set; }
    /// <summary>
    /// Holds the uses still left on the card, and is read together with Problem, which is null when
    /// the card can be used.
    /// </summary>
    public int UsesLeft { get; set; }
    /// <summary>Reason it can't be used, or null.</summary>
    public string? Problem { get; set; }
}

// -------------------------------------------------- reserve / release

/// <summary>Request to reserve a use of a clip card.</summary>
public sealed class ClipCardReserveRequest
{
    /// <summary>
    /// The same UseId is what ClipCardReleaseRequest sends later to put this use back on the card.
    /// </summary>
    public Guid UseId { get; set; }
    /// <summary>
    /// Defaults to an empty string, so a freshly built request never carries a null number.
    /// </summary>
    public string Number { get; set; } = "";
}

/// <summary>Outcome of a reserve.</summary>
public sealed class ClipCardReserveResult
{
    /// <summary>
    /// A false result still fills Status with the card as it was found, so the caller can show why
    /// the reserve failed.
    /// </summary>
    public bool Ok { get; set; }
    /// <summary>Card state after the reserve (or as-found when it failed).</summary>
    public ClipCardStatusDto Status { get; set; } = new();
}

/// <summary>Release a previously reserved use back onto the card.</summary>
public sealed class ClipCardReleaseRequest
{
    public Guid UseId { get; set; }
}
