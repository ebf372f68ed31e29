namespace Pos.Domain.Ui;

/// <summary>
/// One foreground/background pairing together with its contrast ratio.
///
/// The doctrine is that body type clears 4.5:1 and that
/// enterability is never signalled by colour alone. This record is what
/// a validation renders so an operator can be shown, rather than told,
/// that a custom ground leaves the interface unreadable.
/// </summary>
public sealed record ContrastCheck(
    string Pair,
    string Foreground,
    string Background,
    double Ratio,
    double Required)
{
    /// <summary>
    /// A pairing that exactly meets the required ratio passes, so 4.5 against a required 4.5 is Ok;
    /// only a strictly lower ratio fails.
    /// </summary>
    public bool Ok => Ratio >= Required;
}
