using System.Text.Json.Serialization;

namespace Pos.Domain.Orders;

/// <summary>
/// Godkend eller afvis en skadesanmeldelse, evt. med omarbejdningsordren
/// (`RedoOrderId`/`RedoOrderNo`) og udbetalingen (`TransId`/`AmountOre`).
/// </summary>
public sealed record ClaimOutcomeRequest(
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("note")] string Note,
    [property: JsonPropertyName("empId")] string EmpId,
    [property: JsonPropertyName("redoOrderId")] Guid? RedoOrderId = null,
    [property: JsonPropertyName("redoOrderNo")] string? RedoOrderNo = null,
    [property: JsonPropertyName("transId")] string? TransId = null,
    [property: JsonPropertyName("amountOre")] long? AmountOre = null);
