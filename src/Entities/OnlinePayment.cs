using System;
namespace Pos.Domain.Entities;

/// <summary>
/// One customer payment attempt for an online booking.
///
/// <c>CheckoutSessionId</c> is stored in this row, never appended to the success URL.
/// Verifying still reads the session back from the processor before confirming anything;
/// PaymentIntentId/Method/Card… are filled from that read-back, never assumed.
///
/// <c>AmountOre</c> is fixed at session creation (not re-derived from the booking later), so a
/// customer who confirms and is later charged will always match what Checkout showed them.
/// </summary>
public class OnlinePayment
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    public Guid AppointmentId { get; set; }
    public Guid? CustomerId { get; set; }
    public string? CheckoutSessionId { get; set; }
    public string? PaymentIntentId { get; set; }
    /// <summary>What kind of attempt this is — money taken now, a saved card, or a
    /// cancellation/no-show fee.</summary>
    public Pos.Domain.Booking.OnlinePaymentMode Mode { get; set; }
    public OnlinePaymentStatus Status { get; set; }
    /// <summary>
    /// Set once when the session is created. Refunds are tracked in RefundedOre, not subtracted
    /// from this amount.
    /// </summary>
    public long AmountOre { get; set; }
    public long RefundedOre { get; set; }
    public long ApplicationFeeOre { get; set; }
    public string? Method { get; set; }
    public string? CardBrand { get; set; }
    public string? CardLast4 { get; set; }
    public string? CardFunding { get; set; }
    public bool Livemode { get; set; }
    public string? ReturnBaseUrl { get; set; }
    public string? PendingManageUrl { get; set; }
    public int FreeCancelHours { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime ExpiresAt { get; set; }
    public DateTime? PaidAt { get; set; }
    public DateTime? LastCheckedAt { get; set; }
    public string? LastError { get; set; }
    public Guid? WebTransactionId { get; set; }
    public string? WebTransId { get; set; }
    public string? SettledTransId { get; set; }
    public long SettledOre { get; set; }
    public DateTime? SettledAt { get; set; }
    public DateTime? KeptAt { get; set; }
    public int Version { get; set; }
    /// <summary>True once the customer ticked "gem kort til fremtidig betaling"
    /// on an upfront payment.</summary>
    public bool SaveCard { get; set; }
    /// <summary>The StoredPaymentMethod a confirmed setup attempt produced — null while the
    /// attempt's own Checkout session is still open.</summary>
    public Guid? StoredPaymentMethodId { get; set; }
    public long FeeRuleOre { get; set; }
    public long FeeKeptOre { get; set;   }
    /// <summary>Email of the employee who recorded this payment. Null for payments
    /// recorded by the public booking flow and for rows recorded before this field existed.</summary>
    public string? CreatedBy { get; set; }
    public DateTime? LinkSentAt { get; set; }
    /// <summary>Stripe's own decline_code on a failed attempt, captured with
    /// LastError — the specific reason ("do_not_honor") is what the
    /// fallback screen can actually act on, beyond the generic "card_error".</summary>
    public string? DeclineCode { get; set; }

    /// <summary>The payment processor.</summary>
    public string Provider { get; set; } = "stripe";
    /// <summary>The connected account the payment was taken on.</summary>
    public string AccountId { get; set; } = "";
    public string PartsJson { get; set; } = "[]";

    /// <summary>AmountOre minus already-refunded, never negative — what a TOTAL refund covers.</summary>
    public long RemainingOre => Math.Max(0, AmountOre - RefundedOre);

    /// <summary>A cancellation or no-show FEE attempt, whether or not its money ever moved.</summary>
    public bool IsCancelFee => Mode is Pos.Domain.Booking.OnlinePaymentMode.CancelFee or Pos.Domain.Booking.OnlinePaymentMode.NoShowFee;
}

/// <summary>
/// A customer's saved card — one saved card per CUSTOMER (not per booking-link attempt), kept
/// after its own Setup Intent actually succeeds with SCA.
///
/// <see cref="ProviderToken"/> is the processor's payment-method ID (Stripe's pm_…) — the one
/// reusable handle a future off-session charge looks up, never a PAN: raw card data is never
/// accepted or held. Nulled (never deleted) on revoke.
///
/// An attempt still awaiting SCA has a null token and never collides on the token index.
/// </summary>
public class StoredPaymentMethod
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid? AppointmentId { get; set; }
    public string? ProviderCustomerId { get; set; }
    public string? ProviderToken { get; set; }
    public string? SetupSessionId { get; set; }
    public string? SetupIntentId { get; set; }
    public string? Brand { get; set; }
    public string? Last4 { get; set; }
    public string? Funding { get; set; }
    public StoredPaymentMethodStatus Status { get; set; }
    public string? TermsVersion { get; set; }
    /// <summary>The honest answer to "what did the guest actually read" — the exact wording of
    /// the screen the card was saved on, snapshotted rather than recomposed.</summary>
    public string? ConsentTextVersion { get; set; } = "";
    public DateTime CreatedAt { get; set; }
    public DateTime ExpiresAt { get; set; }
    public DateTime? ScaCompletedAt { get; set; }
    public DateTime? RevokedAt { get; set; }
    public string? RevokedBy { get; set; }
    public string? PendingManageUrl { get; set; }
    public string? ReturnBaseUrl { get; set; }
    public DateTime? LastCheckedAt { get; set; }
    public string? LastError { get; set; }
    public int Version { get; set; }

    /// <summary>Same merchant-wide notion as <see cref="CompanyPaymentAccount.Provider"/>/
    /// AccountId — a card saved against one merchant is never offered at another.</summary>
    public string Provider { get; set; } = "stripe";
    public string AccountId { get; set; } = "";

    /// <summary>
    /// All three must hold. A revoked row, or one still awaiting SCA with a null token, is never
    /// active, even while Status reads Active.
    /// </summary>
    public bool IsActive => Status == StoredPaymentMethodStatus.Active
        && RevokedAt is null
        && !string.IsNullOrEmpty(ProviderToken);
}

/// <summary>
/// A single refund — either the money tied to one cancelled/no-show booking, or one manual
/// refund of processed money later. <see cref="Reason"/> is a free-text
/// human note, never a structured flag that drives behaviour.
/// </summary>
public class OnlinePaymentRefund
{
    public Guid Id { get; set; }
    public Guid OnlinePaymentId { get; set; }
    public long AmountOre { get; set; }
    public string Reason { get; set; } = "";
    public OnlinePaymentRefundStatus Status { get; set; }
    public string? ProviderRefundId { get; set; }
    public Guid? WebTransactionId { get; set; }
    public string? WebTransId { get; set; }
    public string CreatedBy { get; set; } = "";
    public DateTime CreatedAt { get; set; }
    public DateTime? CompletedAt { get; set; }
    public string? LastError { get; set; }
}

/// <summary>
/// Raw webhook deliveries, kept for audit — handling one is idempotent by design,
/// so a duplicate delivery of the same event never re-applies a payment confirmation or a refund.
/// </summary>
public class PaymentProviderEvent
{
    public Guid Id { get; set; }
    /// <summary>The payment processor: a column, never a behaviour switch on its own.</summary>
    public string Provider { get; set; } = "stripe";
    public string EventId { get; set; } = "";
    /// <summary>
    /// Together with EventId, this identifies a delivery, so a repeated EventId can be recognised
    /// and not applied twice.
    /// </summary>
    public string Type { get; set; } = "";
    /// <summary>The id of the object the event is about.</summary>
    public string? ObjectId { get; set; }
    public DateTime ReceivedAt { get; set; }
    /// <summary>
    /// Null means not yet handled. Error records why handling stopped.
    /// </summary>
    public DateTime? ProcessedAt { get; set; }
    public string? Error { get; set; }
}
