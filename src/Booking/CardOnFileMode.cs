namespace Pos.Domain.Booking;

/// <summary>When a booking must save the customer's card.</summary>
public enum CardOnFileMode
{
    Forbidden,
    Required,
    WhenNoPrepayment,
}
