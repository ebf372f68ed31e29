using System.Globalization;

namespace Pos.Domain;

/// <summary>Amounts in øre: conversion from kroner and the texts they are shown and signed as.</summary>
public static class Money
{
    private static readonly CultureInfo Danish = CultureInfo.GetCultureInfo("da-DK");

    /// <summary>Kroner to øre, rounded half away from zero: 125.505 gives 12551.</summary>
    public static long FromDecimal(decimal kroner) =>
        (long)Math.Round(kroner * 100m, 0, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Danish kroner text without a closing period, since callers end their sentences after it:
    /// 20000 gives "200 kr", 24550 gives "245,50 kr", 5000000 gives "50.000 kr".
    /// </summary>
    public static string FormatDkk(long ore) =>
        (ore / 100m).ToString(ore % 100 == 0 ? "#,##0" : "#,##0.00", Danish) + " kr";

    /// <summary>Culture-invariant, two decimals with "." as separator: 12550 gives "125.50".</summary>
    public static string ToSafTDecimal(long ore) =>
        (ore / 100m).ToString("0.00", CultureInfo.InvariantCulture);
}
