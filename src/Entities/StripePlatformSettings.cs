namespace Pos.Domain.Entities;

/// <summary>
/// Draravo's own Stripe credentials for ONLINE BOOKING payments — a single merchant account,
/// kept entirely SEPARATE from other services' keys: a key leaking/being rotated for one must
/// never affect the other.
///
/// There is deliberately no way to read either key back OUT once saved — only
/// <see cref="SecretKeyHint"/> (the last four characters) and <see cref="IsConfigured"/> ever
/// leave this service.
/// </summary>
public class StripePlatformSettings
{
    /// <summary>
    /// Always 1, so this table holds a single settings row.
    /// </summary>
    public int Id { get; set; } = 1;
    /// <summary>AES-encrypted at rest (SecretCrypto) — null until a key has been saved at least once.
    /// A secret API key (sk_...), server-side only; never returned to any client.</summary>
    public string? SecretKeyEncrypted { get; set; }
    /// <summary>The public, client-safe key (pk_...).</summary>
    public string? PublishableKey { get; set; }
    public string? WebhookSecretEncrypted { get; set; }
    /// <summary>Last four characters only (for an admin's own "which account" confirmation) — never the full key.</summary>
    public string? SecretKeyHint { get; set; }
    /// <summary>Platform fee taken on every customer payment, in basis points (100 = 1.00%).
    /// 0 means none.</summary>
    public int PlatformFeeBasisPoints { get; set; }
    /// <summary>Flat platform fee in ore per captured payment. 1000 = 10 Kr.</summary>
    public long PlatformFeeFixedOre { get; set; }
    public bool LiveModeAllowed { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? UpdatedBy { get; set; }

    /// <summary>
    /// A whitespace-only value counts as not configured, same as null.
    /// </summary>
    public bool IsConfigured => !string.IsNullOrWhiteSpace(SecretKeyEncrypted);
}

/// <summary>
/// A single company's own connected merchant account. <see cref="ChargesEnabled"/>/
/// <see cref="DetailsSubmitted"/>/<see cref="CardActive"/>/<see cref="MobilePayActive"/> are this
/// side's own mirror of the same fields on the connected account, so the booking page's
/// own "can this company take a payment?" decision never has to make a live Stripe call on
/// every page load to answer itself.
/// </summary>
public class CompanyPaymentAccount
{
    /// <summary>The payment processor.</summary>
    public string Provider { get; set; } = "stripe";
    public Guid CompanyId { get; set; }
    /// <summary>The connected account's own id.</summary>
    public string AccountId { get; set; } = "";
    /// <summary>Has this account completed onboarding well enough to actually take a
    /// charge right now.</summary>
    public bool ChargesEnabled { get; set; }
    /// <summary>Has the account submitted its own details at all yet — <see cref="ChargesEnabled"/>
    /// could still be false even after this is true, so both are read independently.</summary>
    public bool DetailsSubmitted { get; set; }
    /// <summary>Card capability status. Defaults false on a row whose sync hasn't run yet.</summary>
    public bool CardActive { get; set; }
    /// <summary>Same pattern, for MobilePay.</summary>
    public bool MobilePayActive { get; set; }
    /// <summary>Whether this account's own key is a live (not test) key.</summary>
    public bool Livemode { get; set; }
    /// <summary>Negotiated fee rate (basis points) for THIS account only — null means just use
    /// StripePlatformSettings.PlatformFeeBasisPoints.</summary>
    public int? FeeBasisPointsOverride { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? ConnectedBy { get; set; }

    /// <summary>Whether new capture is permitted right now: charging capability plus at least
    /// one usable method — a capture without a usable card or MobilePay method would only fail
    /// later at Stripe's own end.</summary>
    public bool CanTakePayments => ChargesEnabled && (CardActive || MobilePayActive);
}
