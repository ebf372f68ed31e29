using Pos.Domain.Enums;

namespace Pos.Domain.Entities;

/// <summary>Per-database tenant identity: the single row describing the company this database belongs to.</summary>
public class TenantInfo
{
    /// <summary>Only one logical row per database.</summary>
    public int Id { get; set; } = 1;
    public Guid CompanyId { get; set; }
    public string DbName { get; set; } = "";
    public string Name { get; set; } = "";
    public string Cvr { get; set; } = "";
    /// <summary>Company details printed on receipts. Empty until set.</summary>
    public string? Address { get; set; }
    public string? PostalCode { get; set; }
    public string? City { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    /// <summary>Next order number for the tenant.</summary>
    public long NextOrderNo { get; set; } = 1;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string BranchType { get; set; } = "";

    public bool BookingPilot { get; set; }

    /// <summary>Projection onto the company record.</summary>
    public Company ToCompany() => new()
    {
        Id = CompanyId,
        Name = Name,
        Cvr = Cvr,
        Address = Address,
        PostalCode = PostalCode,
        City = City,
        Phone = Phone,
        Email = Email,
        NextOrderNo = NextOrderNo,
        DbName = DbName,
        CreatedAt = CreatedAt,
        BranchType = BranchType,
        BookingPilot = BookingPilot,
    };
}

/// <summary>Hub-only routing record: maps a register id to the company and shop that hold it and its current status. Token hashes only, never plaintext.</summary>
public class RegisterLookup
{
    /// <summary>
    /// Keyed by register; moving a register to another shop changes this row and revokes the old
    /// token.
    /// </summary>
    public Guid CompanyId { get; set; }
    public string RegisterId { get; set; } = "";
    public Guid ShopId { get; set; }
    /// <summary>SHA-256 of the bearer token — never plaintext.</summary>
    public string TokenHash { get; set; } = "";
    public RegisterStatus Status { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

/// <summary>A register token that no longer grants access, e.g. after a move.
/// Company-scoped.</summary>
public class RevokedRegisterToken
{
    /// <summary>
    /// A token is looked up by its hash, so the plaintext is never needed to check revocation.
    /// </summary>
    public Guid CompanyId { get; set; }
    /// <summary>SHA-256 of the bearer token — never plaintext.</summary>
    public string TokenHash { get; set; } = "";
    public string RegisterId { get; set; } = "";
    public DateTime RevokedAt { get; set; } = DateTime.UtcNow;
    public string Reason { get; set; } = "moved";
}

/// <summary>A submitted demo request or contact form, worked through the hub's queue.</summary>
public class ContactRequest
{
    public const string KindDemo = "demo";
    public const string KindContact = "contact";
    public const string StatusNew = "ny";
    public const string StatusContacted = "kontaktet";
    public const string StatusClosed = "lukket";
    /// <summary>
    /// The status values are Danish words stored as-is; compare against these constants, not
    /// display text.
    /// </summary>
    public static readonly string[] Statuses = { StatusNew, StatusContacted, StatusClosed };

    public Guid Id { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>demo = demo request, contact = contact form.</summary>
    public string Kind { get; set; } = KindContact;
    public string Name { get; set; } = "";
    public string? Company { get; set; }
    public string Email { get; set; } = "";
    public string? Phone { get; set; }
    public string? Branch { get; set; }
    /// <summary>Expected register count; null where the question isn't asked.</summary>
    public int? Registers { get; set; }
    public string Message { get; set; } = "";
    public bool Consent { get; set; }
    /// <summary>Which language the form was shown in.</summary>
    public string Lang { get; set; } = "da";
    /// <summary>One of <see cref="Statuses"/>.</summary>
    public string Status { get; set; } = StatusNew;
    public string? Notes { get; set; }
    /// <summary>Whether the notification mails were sent, and the error if not.</summary>
    public bool MailSent { get; set; }
    public string? MailError { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>Who set the current status.</summary>
    public string? UpdatedBy { get; set; }
}

/// <summary>A used ALTCHA signature, kept until it expires so it cannot be replayed.</summary>
public class AltchaReplay
{
    /// <summary>
    /// Entries past ExpiresAt no longer need to be kept, since an expired signature is refused
    /// anyway.
    /// </summary>
    public string Signature { get; set; } = "";
    public DateTime ExpiresAt { get; set; }
}
