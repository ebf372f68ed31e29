using Pos.Domain.Entities;

namespace Pos.Domain.Entities;

/// <summary>
/// A card terminal paired to a shop over LAN. Like a Register, it pairs once and gets a
/// server-issued token; every call it makes to the cloud *or* to the backoffice carries that
/// token, and its shop is read from the token — never from the request body, so a terminal
/// can't claim to belong to another shop.
///
/// The device app picks up jobs whose terminalId matches its own and proxies them to the
/// terminal. So the device needs these direct details registered up front — IP for
/// unicast, the multicast group/port if it's on a multicast LAN — and the shared LAN secret
/// to decrypt the payload (the system forwards ciphertext it can't read).
/// </summary>
public class TerminalDevice
{
    /// <summary>
    /// Paired terminals are scoped to this shop. The shop comes from the token, never from a
    /// request body.
    /// </summary>
    public Guid ShopId { get; set; }
    public Shop Shop { get; set; } = null!;

    /// <summary>Terminal app id, e.g. Terminal-1. Immutable once paired; drives job lookup.</summary>
    public string TerminalId { get; set; } = "";
    public string Serial { get; set; } = "";
    public string Model { get; set; } = "";
    public string DisplayName { get; set; } = "";
    /// <summary>Version reported by the app on the terminal, e.g. Flavor=Verifone_Production; Version=1.0.0+1; Build=1.</summary>
    public string? AppVersion { get; set; }

    /// <summary>Optional POS register id the terminal prefills after loading.</summary>
    public string? AssignedRegisterId { get; set; }

    /// <summary>SHA-256 of the server-issued token. The plaintext is returned once, at pairing.</summary>
    public string TokenHash { get; set; } = "";

    /// <summary>IP + multicast details, supplied at pairing.</summary>
    public string LanAddress { get; set; } = "";
    /// <summary>LAN secret, AES-encrypted at rest — decrypts the multicast/proxy
    /// payloads, which the system forwards as ciphertext it can't read.</summary>
    public string LanSecretEncrypted { get; set; } = "";

    /// <summary>
    /// Tracks pairing state, such as paired or revoked. Live connectivity is IsConnected.
    /// </summary>
    public TerminalDeviceStatus Status { get; set; }
    public DateTime PairedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Null until the device has reported at least once after pairing.
    /// </summary>
    public DateTime? LastSeen { get; set; }

    /// <summary>Live signal from the device: is it currently connected to its card terminal?
    /// Distinct from Status (paired/revoked) — this flips as the terminal drops and returns.</summary>
    public bool IsConnected { get; set; }

    /// <summary>The terminal app platform, e.g. Verifone_Production.</summary>
    public string? AppFlavor { get; set; }

    /// <summary>The supplier of the card terminal itself. Set in the backoffice; null when the
    /// backoffice hasn't set it yet.</summary>
    public TerminalSupplier? Supplier { get; set; }

    /// <summary>Human-readable, last-reported device state, e.g.
    /// "Ready" / "Terminal busy" / "Offline" / "Revoked" / unknown firmware value verbatim.</summary>
    public string? State { get; set; }

    /// <summary>The currency the POS sent the attached TEST terminal,
    /// reported back by the terminal app. For example "DKK" or "EUR".</summary>
    public string? TestCurrency { get; set; }

    // --- S5 specifics (present only when Supplier is S5) ---

    /// <summary>POS API token, AES-encrypted at rest.</summary>
    public string? S5PosTokenEncrypted { get; set; }

    /// <summary>Terminal API token, AES-encrypted at rest.</summary>
    public string? S5TerminalTokenEncrypted { get; set; }

    /// <summary>Card TID of the terminal. This is what a payment job must match.</summary>
    public string? S5Tid { get; set; }

    /// <summary>Android package of the terminal-side payment app.</summary>
    public string? S5AppPackage { get; set; }

    /// <summary>Local HTTP port on the terminal, commonly 8080.</summary>
    public int? S5Port { get; set; }

    /// <summary>
    /// Tracks changes to the S5 fields only, separately from PairedAt and LastSeen.
    /// </summary>
    public DateTime? S5UpdatedAt { get; set; }
}
