/*
 * Defines the fixed set of component identifiers that error reports are tagged with, picks one of
 * the three till components from an app version string, and turns identifiers into Danish display
 * labels.
 */
using Pos.Domain.Entities;

namespace Pos.Domain.Diagnostics;

public static class ErrorComponents
{
    public const string PosWindows = "pos-windows";
    public const string PosAndroid = "pos-android";
    public const string PosIos = "pos-ios";
    public const string Terminaltest = "terminaltest";
    public const string WellavexPayment = "wellavex-payment";
    public const string WellavexSms = "wellavex-sms";
    public const string Server = "server";
    public const string Backoffice = "backoffice";
    public const string Admin = "admin";

    /// <summary>
    /// Lists all nine identifiers in declaration order.
    /// </summary>
    public static readonly string[] All =
        [PosWindows, PosAndroid, PosIos, Terminaltest, WellavexPayment, WellavexSms, Server, Backoffice, Admin];

    /// <summary>
    /// Android is tested before iOS, so a version both checks accept counts as Android. Any version
    /// neither check accepts falls back to Windows.
    /// </summary>
    public static string ForTillVersion(string? appVersion) =>
        RegisterPlatform.IsAndroid(appVersion) ? PosAndroid
        : RegisterPlatform.IsIos(appVersion) ? PosIos
        : PosWindows;

    /// <summary>
    /// An unknown identifier is shown as it is, and a blank one becomes "Ukendt".
    /// </summary>
    public static string Label(string component) => component switch
    {
        PosWindows => "Kasse Windows",
        PosAndroid => "Kasse Android",
        PosIos => "Kasse iOS",
        Terminaltest => "Terminaltest",
        WellavexPayment => "WellaVex Payment",
        WellavexSms => "WellaVex SMS",
        Server => "Server",
        Backoffice => "Backoffice",
        Admin => "Admin",
        _ => string.IsNullOrWhiteSpace(component) ? "Ukendt" : component,
    };
}
