namespace Pos.Domain.Booking;

/// <summary>
/// The field kinds a consultation form can use. Kept as plain keys (the
/// form content is JSON and must outlive a released template) — an unknown
/// value on an OLD template is shown as text rather than failing.
/// </summary>
public static class FormFieldTypes
{
    public const string Text = "text";
    public const string YesNo = "yesno";
    public const string Checklist = "checklist";
    public const string Date = "date";

    // The key each kind is saved as, with the label the editor shows for it.
    public static readonly (string Key, string Label)[] All =
    {
        (Text, "Tekst"), (YesNo, "Ja/nej"), (Checklist, "Afkrydsningsliste"),
        (Date, "Dato"),
    };

    /// <summary>
    /// Comparison is ordinal and case-sensitive: "Text" is not known.
    /// </summary>
    public static bool IsKnown(string? t) => t != null && All.Any(x => x.Key == t);

    /// <summary>
    /// For an unknown key the default tuple has a null Label, so the key itself is returned as the
    /// label.
    /// </summary>
    public static string? Label(string? t) => All.FirstOrDefault(x => x.Key == t).Label ?? t;
}
