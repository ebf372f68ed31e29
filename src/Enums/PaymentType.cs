namespace Pos.Domain.Enums;

/// <summary>How a payment was tendered; the values are the numeric payment_type codes.</summary>
public enum PaymentType
{
    Cash = 1,
    DebitCard,
    CreditCard,
    MobilePay,
    GiftCard,
    CustomerAccount = 7,
}
