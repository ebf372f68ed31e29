using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.GiftCards;

/// <summary>Et udstedt gavekort (flade). Pengenes bevægelser ligger i posteringerne nedenfor.</summary>
public sealed record GiftCardDto(
    Guid Id,
    string Number,
    Guid TypeId,
    string TypeName,
    Guid? ItemId,
    string Purpose,
    int VatRate,
    long InitialOre,
    DateTime SoldAt,
    string SoldTransId,
    string RegisterId,
    DateTime? ExpiresAt,
    DateTime? CancelledAt,
    long Version);

/// <summary>En postering på et gavekort.</summary>
public sealed record GiftCardEntryDto(
    Guid Id,
    string CardNumber,
    string Kind,
    long AmountOre,
    DateTime At,
    string TransId,
    string RefTransId,
    string RegisterId,
    string Source,
    bool Offline,
    bool OverUse,
    long Version);

/// <summary>
/// Saldoopslag på et nummer — med oplysning om hvorfor et kort ikke kan bruges.
/// </summary>
public sealed class GiftCardStatusDto
{
    public bool Found { get; set; }
    public GiftCardDto? Card { get; set; }
    /// <summary>
    /// Amounts are whole øre in a long, so 125,50 kr is stored as 12550.
    /// </summary>
    public long BalanceOre { get; set; }   // beløb i øre
    /// <summary>
    /// Says why the card cannot be used.
    /// </summary>
    public string? Problem { get; set; }
}

/// <summary>Anmodning om at reservere et beløb på et gavekort til en indløsning.</summary>
public sealed class GiftCardReserveRequest
{
    /// <summary>
    /// Identifies the reservation, and a release request uses the same id to free it.
    /// </summary>
    public Guid HoldId { get; set; }
    public string Number { get; set; } = "";
    public long AmountOre { get; set; }
}

/// <summary>Svar på en reservation: om den lykkedes, beløbet og kortets status.</summary>
public sealed class GiftCardReserveResult
{
    public bool Ok { get; set; }
    /// <summary>
    /// Like the request, this is in øre.
    /// </summary>
    public long AmountOre { get; set; }
    public GiftCardStatusDto Status { get; set; } = new();
}

/// <summary>Frigiv en reservation.</summary>
public sealed class GiftCardReleaseRequest
{
    public Guid HoldId { get; set; }
}

/// <summary>
/// Formåls-typer for et gavekort:
///   single — enkeltformål: momsen afregnes ved salget.
///   multi  — flerformål: momsen afregnes ved indløsning.
/// </summary>
public static class GiftCardPurposes
{
    public const string Single = "single";
    public const string Multi = "multi";
    public static bool IsMulti(string? p) => p == Multi;
    /// <summary>
    /// Any value other than "multi", null included, is treated as single-purpose. With single, VAT
    /// is settled at the sale; with multi, it is settled at redemption.
    /// </summary>
    public static string Normalize(string? p) => p == Multi ? Multi : Single;
    public static string Label(string? p) => IsMulti(p)
        ? "Flerformål (moms ved indløsning)"
        : "Enkeltformål (moms ved salget)";
}

/// <summary>Et beløbsniveau pr. gavekorttype: hvor meget der lægges ind (og evt. hvilken varelinje).</summary>
public sealed class GiftCardTypeItem
{
    /// <summary>
    /// Value is a decimal amount, unlike the øre longs on cards and postings. It is nullable, so a
    /// tier may leave it unset.
    /// </summary>
    [JsonPropertyName("value")] public decimal? Value { get; set; }
    [JsonPropertyName("itemId")] public Guid? ItemId { get; set; }
}
