namespace Pos.Domain.Entities;

/// <summary>Where an online payment attempt stands.</summary>
public enum OnlinePaymentStatus
{
}
