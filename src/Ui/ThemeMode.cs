namespace Pos.Domain.Ui;

/// <summary>
/// How the light and dark grounds are chosen.
///
/// Analogous to the doctrine's brightness mode: a direct mode never
/// follows the operating system, which is exactly what a local workstation
/// should keep.
/// </summary>
public static class ThemeMode
{
    public const string System = "System";
    public const string Light = "Light";
    public const string Dark = "Dark";

    /// <summary>
    /// System is the only mode that follows the operating system; Light and Dark fix the ground
    /// directly.
    /// </summary>
    public static readonly string[] All = { System, Light, Dark };
}
