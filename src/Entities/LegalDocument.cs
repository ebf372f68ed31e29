namespace Pos.Domain.Entities;

/// <summary>
/// One version of a legal text shown to data subjects: the booking page's privacy
/// notice, the barber-DPA, and the booking terms.
///
/// CompanyId null = the platform's default text; non-null = that company's own override.
///
/// Versioned, never edited in place: every acceptance stores the Version it was shown under,
/// so a record of "what they agreed to" always points at an exact, immutable text.
/// </summary>
public class LegalDocument
{
    /// <summary>The booking page's privacy notice.</summary>
    public const string Privacy = "privacy";
    /// <summary>The barber-DPA.</summary>
    public const string Dpa = "dpa";
    /// <summary>The booking-terms text a client must actively accept before any
    /// online payment — its own kind so it never mixes with the privacy-notice/DPA texts.</summary>
    public const string BookingTerms = "bookingTerms";

    public Guid Id { get; set; }

    /// <summary>"privacy", "dpa" or "bookingTerms" — see the constants above.</summary>
    public string Kind { get; set; } = Privacy;

    /// <summary>null = platform default.</summary>
    public Guid? CompanyId { get; set; }

    /// <summary>The language this body is written in — `da`, `nb`, or `en`.</summary>
    public string Language { get; set; } = "da";

    /// <summary>1, 2, 3… per (Kind, CompanyId, Language). A re-publish inserts a NEW row;
    /// published bodies are never edited in place.</summary>
    public int Version { get; set; }
    public string Body { get; set; } = "";
    public DateTime PublishedAt { get; set; } = DateTime.UtcNow;
    public string? PublishedBy { get; set; }
}

/// <summary>
/// A company accepting the barber-DPA.
/// </summary>
public class DpaAcceptance
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    /// <summary>
    /// Pair this with Language to find the exact LegalDocument row that was accepted.
    /// </summary>
    public int DpaVersion { get; set; }

    /// <summary>The language this DPA was read in — recorded so a version can be traced back to
    /// the exact text shown, per language, not just the version number.</summary>
    public string Language { get; set; } = "da";
    public DateTime AcceptedAt { get; set; } = DateTime.UtcNow;
    public string AcceptedByName { get; set; } = "";
    public string AcceptedByEmail { get; set; } = "";
}
