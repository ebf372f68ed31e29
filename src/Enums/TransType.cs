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
    /// <summary>The stock rules' name for a sale.</summary>
    Sales = Sale,
    Services = 10,
}
