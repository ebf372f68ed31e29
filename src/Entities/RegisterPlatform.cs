/*
 * Derives a register's platform name from the trimmed, case-insensitive suffix of its app version
 * string.
 */
using System;

namespace Pos.Domain.Entities;

public static class RegisterPlatform
{
    public const string Windows = "Windows";
    public const string Android = "Android";
    public const string AndroidSuffix = "-android";
    public const string Ios = "iOS";
    public const string IosSuffix = "-ios";

    public static bool IsAndroid(string? appVersion) =>
        appVersion != null && appVersion.Trim().EndsWith(AndroidSuffix, StringComparison.OrdinalIgnoreCase);

    public static bool IsIos(string? appVersion) =>
        appVersion != null && appVersion.Trim().EndsWith(IosSuffix, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Android is checked before iOS, and null or any other suffix falls back to Windows. For
    /// example, "2.1.0-Android " is trimmed, ends with "-android" when case is ignored, and gives
    /// Android.
    /// </summary>
    public static string Of(string? appVersion)
    {
        if (IsAndroid(appVersion)) return Android;
        if (IsIos(appVersion)) return Ios;
        return Windows;
    }
}
