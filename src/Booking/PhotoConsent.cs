namespace Pos.Domain.Booking;

/// <summary>
/// The photo-consent the till's customer is shown — the EXACT text and
/// the EXACT version the salon recorded it as. Change the text and you
/// MUST bump the version, so the record names precisely what was
/// consented to.
///
/// Marketing is a SEPARATE sentence with its own version: a treatment
/// consent is not a permission to use the photo in marketing.
/// </summary>
public static class PhotoConsent
{
    /// <summary>Version 1 of the treatment-record consent.</summary>
    public const string Version = "photo-1";
    /// <summary>
    /// Any change to this text requires a new Version.
    /// </summary>
    public const string Text =
        "Kunden giver samtykke til, at salonen tager og gemmer billeder "
        + "før og efter behandlingen til sin egen behandlingsjournal. "
        + "Billederne vises kun for medarbejdere med adgang og slettes, "
        + "når kunden beder om det, eller når opbevaringsperioden udløber.";

    /// <summary>The MARKETING question, version 1.</summary>
    public const string MarketingVersion = "photo-marketing-1";
    /// <summary>
    /// Any change to this text requires a new MarketingVersion.
    /// </summary>
    public const string MarketingText =
        "Kunden giver desuden samtykke til, at billedet må bruges i "
        + "salonens markedsføring (fx sociale medier og hjemmeside). "
        + "Samtykket kan altid trækkes tilbage.";

    public const string Before = "foer";
    public const string After = "efter";

    public static string Label(string phase) => phase switch
    {
        Before => "Før",
        After => "Efter",
        _ => "Foto",
    };

    /// <summary>
    /// Any phase other than the two keys yields null; comparison is exact, so "Foer" is rejected.
    /// </summary>
    public static string? Normalize(string? phase) =>
        phase is Before or After ? phase : null;
}
