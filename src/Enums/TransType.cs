namespace Pos.Domain.Enums;

/// <summary>The kind of a register transaction.</summary>
public enum TransType
{
    Sale,
    ProFormaSale,
    ReturnPayment,
    ReturnProducts,
    Withdrawal,
    WithdrawalFloat,
    PaymentFloat,
    FloatCheck,
    ReceivingPayment,
    Sales,
    Services,
}
