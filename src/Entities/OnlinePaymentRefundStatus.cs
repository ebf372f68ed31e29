namespace Pos.Domain.Entities;

/// <summary>Where a refund stands.</summary>
public enum OnlinePaymentRefundStatus
{
}
