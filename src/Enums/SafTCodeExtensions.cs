/*
 * Extension helpers that group TransType values into sale, return and cash-management sets. They
 * also check whether TransType, PaymentType or EventType values are declared enum members.
 */
using System;

namespace Pos.Domain.Enums;

/// <summary>Ranges + membership helpers.</summary>
public static class SafTCodeExtensions
{
    /// <summary>True sale transactions.</summary>
    public static bool IsSale(this TransType t) => t is TransType.Sale or TransType.ProFormaSale;
    public static bool IsReturn(this TransType t) => t is TransType.ReturnPayment or TransType.ReturnProducts;
    public static bool IsCashManagement(this TransType t) => t is TransType.Withdrawal or TransType.WithdrawalFloat or TransType.PaymentFloat or TransType.FloatCheck;
    /// <summary>
    /// Returns false for integers cast to the enum that match no declared member.
    /// </summary>
    public static bool IsDefined(this TransType t) => Enum.IsDefined(t);
    public static bool IsDefined(this PaymentType t) => Enum.IsDefined(t);
    public static bool IsDefined(this EventType t) => Enum.IsDefined(t);
}
