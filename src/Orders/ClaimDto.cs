using System.Text.Json.Serialization;

namespace Pos.Domain.Orders;

/// <summary>
/// Server-returned claim shape consumed by the client and Backoffice clients.
/// <c>OriginalTransId</c> is optional and defaults to <c>null</c>.
/// </summary>
public sealed record ClaimDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("shopId")] Guid ShopId,
    [property: JsonPropertyName("orderId")] Guid OrderId,
    [property: JsonPropertyName("orderNo")] string OrderNo,
    [property: JsonPropertyName("orderLineId")] Guid? OrderLineId,
    [property: JsonPropertyName("itemName")] string ItemName,
    [property: JsonPropertyName("customerId")] Guid? CustomerId,
    [property: JsonPropertyName("customerName")] string CustomerName,
    [property: JsonPropertyName("customerPhone")] string CustomerPhone,
    [property: JsonPropertyName("reason")] string Reason,
    [property: JsonPropertyName("notes")] string Notes,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("outcomeNote")] string OutcomeNote,
    [property: JsonPropertyName("redoOrderNo")] string RedoOrderNo,
    [property: JsonPropertyName("transId")] string TransId,
    [property: JsonPropertyName("amountOre")] long? AmountOre,
    [property: JsonPropertyName("createdAt")] DateTime CreatedAt,
    [property: JsonPropertyName("createdBy")] string CreatedBy,
    [property: JsonPropertyName("decidedAt")] DateTime? DecidedAt,
    [property: JsonPropertyName("decidedBy")] string DecidedBy,
    [property: JsonPropertyName("photoIds")] List<Guid> PhotoIds,
    [property: JsonPropertyName("originalTransId")] string OriginalTransId = null);

/// <summary>
/// Claim creation payload: the order / line being complained about, the
/// reason and notes, the employee id, and optionally the GUIDs of attached
/// photos.
/// </summary>
public sealed record ClaimCreateRequest(
    [property: JsonPropertyName("clientId")] Guid ClientId,
    [property: JsonPropertyName("orderId")] Guid OrderId,
    [property: JsonPropertyName("orderLineId")] Guid? OrderLineId,
    [property: JsonPropertyName("reason")] string Reason,
    [property: JsonPropertyName("notes")] string Notes,
    [property: JsonPropertyName("empId")] string EmpId,
    [property: JsonPropertyName("photoIds")] List<Guid> PhotoIds = null);
