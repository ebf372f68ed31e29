namespace Pos.Domain.Entities;

/// <summary>
/// A push of something that is NOT an appointment — a booking has always had its own stable
/// id, a sale never did. Stored whole, once, keyed by that register-minted id, so that
/// "nothing lost" is something the system says about itself ("0 push modtaget, 0 i kø,
/// 0 dødt brev") instead of something someone has to ask a till about.
///
/// The row is the COPY OF RECORD, not a queue: `RegisterSyncQueue` still holds its own copy
/// awaiting acknowledgement, and is still trimmed the usual way on the register. Trimming
/// there stays safe because the other copy already exists here.
///
/// `Key` carries the dedupe (payment ids and refund transIds), matched in the query.
/// </summary>
public class ArchivedPush
{
    public Guid Id { get; set; }
    public string RegisterId { get; set; } = "";

    /// <summary>sold | edited | payment | treatment_details — the aliases other kinds travel
    /// under are folded to these on the way in, once, so a reader compares names and never
    /// has to know which spelling a given app version sends.</summary>
    public string Kind { get; set; } = "";

    /// <summary>
    /// The dedupe key, such as a payment id or refund transId. The same Key under different epochs
    /// is still kept as separate rows.
    /// </summary>
    public string? Key { get; set; } = "";

    /// <summary>The FULL push body, exactly as it arrived — `snapshotBase64` included. This
    /// is what must survive `/sync/erase` and a register reinstall: its whole value is that
    /// the original, untruncated payload exists somewhere a till no longer holds.</summary>
    public string Json { get; set; } = "";

    public DateTime ReceivedAt { get; set; } = DateTime.UtcNow;

    /// <summary>The register's epoch when it sent the push — two pushes of the same sale from
    /// different epochs are kept, not merged.</summary>
    public int Epoch { get; set; }
}
