namespace Pos.Domain.Ui;

/// <summary>
/// The colour surface a theme names, one field per token in App.axaml.
///
/// It is a record because a palette is a value: what the interface shows
/// is a function of this value and of nothing else, so equality, logging
/// and snapshot comparison need nothing beyond structural equality, and
/// nobody is permitted to repaint the application behind its back.
/// Immutable, transport-neutral, and free of any presentation type so
/// that the Console and a test can both hold one.
///
/// The foregrounds are recorded here as well, so the pairings are
/// explicit. Keeping them here is what lets a ground be validated rather
/// than merely displayed.
/// </summary>
public sealed record ThemePalette(
    string Ground,
    string Bar,
    string Card,
    string Border,
    string Ink,
    string Muted,
    string Accent,
    string Ok,
    string Bad,
    string Training,
    string Key,
    string OnAccent,
    string OnBar,
    string OnKey,
    string OnOk,
    string OnBad,
    string OnTraining,
    // Deeper and brighter variants of Accent, kept here for the same
    // reason the foregrounds are: so a ground is a complete, valid
    // record and not a resource dictionary with holes in it.
    string AccentInk,
    string AccentHover,
    string AccentPressed);
