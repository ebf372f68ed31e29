namespace Pos.Domain.Entities;

/// <summary>A file attached to a person: a consent signed on the device, one day. Image bytes
/// are held sealed — the signature deters forgery, AES-GCM keeps the database's own copy from
/// giving images away — and the register caches its own opened copy.</summary>
public class Attachment
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    /// <summary>The shop where the file was made — the erasure sweep's boundary.</summary>
    public Guid? ShopId { get; set; }
    public string OwnerKind { get; set; } = "";    // "customer" | "appointment"
    public Guid OwnerId { get; set; }
    public string ContentType { get; set; } = "image/jpeg";
    public int SizeBytes { get; set; }
    /// <summary>The image, sealed: base64( nonce ‖ ciphertext+tag ). Null once it has passed —
    /// a crumb and its answer are kept, the image is not.</summary>
    public string? ContentSealed { get; set; }
    public bool Consent { get; set; }
    public DateTime? ConsentAt { get; set; }
    public string? RegisterId { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// ExpiresAt is when the sealed content is due to be cleared; DeletedAt marks a removal and is
    /// independent of it.
    /// </summary>
    public DateTime ExpiresAt { get; set; }
    public DateTime? DeletedAt { get; set; }

    /// <summary>The service this file was made for (a patch test), so an appointment pulls its
    /// own. Null for a standing file.</summary>
    public Guid? AppointmentId { get; set; }
    public string? Label { get; set; }
    public string? ConsentTextVersion { get; set; }
    public string? ConsentBy { get; set; }

    /// <summary>The GDPR separate-consent leg — marketing staying independent of the necessary
    /// ones: no consent gates the file, the UI may refuse to book without it.</summary>
    public bool MarketingConsent { get; set; }
    public DateTime? MarketingConsentAt { get; set; }
}
