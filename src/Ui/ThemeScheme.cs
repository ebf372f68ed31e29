namespace Pos.Domain.Ui;

/// <summary>
/// Notes on how a theme may be composed.
///
/// The shapes a theme must keep, weights excepted, are recorded in
/// laws-of-ui.toml. The colours are not parameters of that doctrine and
/// live here: the defaults match App.axaml and the dark card is darkened
/// only so a low brightness still separates the field from the panel.
/// Accessibility comes from raised contrast, not from lowered brightness.
///
/// A theme that changes any colour here changes what is on screen, so it
/// needs the same ratios and the same sign-off to back it.
/// </summary>
public static class ThemeScheme
{
    /// <summary>
    /// Scheme names are compared as plain strings, so renaming a constant changes what is matched.
    /// </summary>
    public const string Standard = "Standard";
    public const string CtPos = "CtPos";

    public const string Custom = "Custom";
    public const string Nordic = "Nordic";
    public const string Graphite = "Graphite";

    /// <summary>
    /// The order here is the order callers see when listing schemes. The array is readonly but its
    /// elements are not, so anything holding it can still overwrite an entry.
    /// </summary>
    public static readonly string[] All =
    {
        Standard, CtPos, Custom, Nordic, Graphite,
    };
}
