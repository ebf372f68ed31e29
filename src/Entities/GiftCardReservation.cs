namespace Pos.Domain.Entities;

/// <summary>
/// A short-lived hold on a gift card's sold balance so an offline sale
/// can't reserve the same money twice across terminals. Remaining
/// balance is computed from the append-only entry log every time — there is no mutable
/// counter to get wrong — and a reservation is a small optimistic-concurrency check ahead of
/// the real money entry, never a substitute for processing the sale.
///
/// Expiry is opportunistic — no background job needed; a never-confirmed reservation simply
/// stops counting once its own ExpiresAt passes.
/// </summary>
public class GiftCardReservation
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string CardNumber { get; set; } = "";
    public long AmountOre { get; set; }
    public string RegisterId { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Once this time passes the hold stops counting, with no cleanup job needed.
    /// </summary>
    public DateTime ExpiresAt { get; set; }
    public DateTime? ReleasedAt { get; set; }

    /// <summary>Set by the gift card entry upload that actually realises this reservation's own
    /// money.</summary>
    public DateTime? ConfirmedAt { get; set; }

    /// <summary>
    /// Expiry uses a strict comparison, so a hold whose ExpiresAt equals now no longer counts.
    /// Released or confirmed holds never count.
    /// </summary>
    public bool IsActive(DateTime nowUtc) => ReleasedAt is null && ConfirmedAt is null && ExpiresAt > nowUtc;
}
