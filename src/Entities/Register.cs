/*
 * Server-side record of a register in a shop. It holds identity keys, status, last-seen time and
 * queue depth, signature and number position, numbering scheme, reset fields, move history and
 * cash drawer mode.
 */
using System;
using Pos.Domain.Enums;

namespace Pos.Domain.Entities;

public class Register
{
    public string Id { get; set; } = "";
    public Guid ShopId { get; set; }
    public Shop? Shop { get; set; }
    public string Name { get; set; } = "";
    public string Serial { get; set; } = "";
    public string PublicKeyPem { get; set; } = "";
    public string TokenHash { get; set; } = "";
    public RegisterStatus Status { get; set; }
    public DateTime RegisteredAt { get; set; } = DateTime.UtcNow;
    public DateTime? LastSeenAt { get; set; }
    public int QueueDepth { get; set; }
    public string? AppVersion { get; set; }
    public long LastNr { get; set; }
    /// <summary>
    /// Defaults to "0" rather than an empty string, while LastNr starts at 0.
    /// </summary>
    public string LastSignature { get; set; } = "0";
    public long ZReportCount { get; set; }
    public int RegisterNo { get; set; }
    public string NumberingScheme { get; set; } = "prefixed";
    public long? PrefixedFromNr { get; set; }
    public int ChainEpoch { get; set; }
    /// <summary>
    /// These Reset fields describe a reset: cutoff, time, archive id, whether open orders were kept
    /// and which ones as JSON, and acknowledgement and upload data.
    /// </summary>
    public DateTime? ResetCutoff { get; set; }
    public DateTime? ResetAt { get; set; }
    public Guid? ResetArchiveId { get; set; }
    public bool ResetKeepOpenOrders { get; set; }
    public string? ResetKeptOrderIdsJson { get; set; }
    public int ResetAckEpoch { get; set; }
    public DateTime? ResetAckAt { get; set; }
    public DateTime? ResetUploadAt { get; set; }
    public int MoveCount { get; set; }
    public DateTime? MovedAt { get; set; }
    public int OrderSeries { get; set; }
    public string DrawerMode { get; set; } = "own";
    public string? DrawerModeLogJson { get; set; }
    public Terminal? Terminal { get; set; }
}
