namespace Pos.Domain.Booking;

/// <summary>What an online booking asks to be paid, or the kind of an online payment attempt.</summary>
public enum OnlinePaymentMode
{
    None,
    Full,
    Deposit,
    Optional,
    ReservationFee,
    CardOnFile,
    NoShowFee,
    CancelFee,
}
