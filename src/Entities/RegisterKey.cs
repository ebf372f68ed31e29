/*
 * One public key version for a register. It is valid from a given epoch, number and time until
 * ReplacedAt, and records the reason and app version.
 */
using System;

namespace Pos.Domain.Entities;

public class RegisterKey
{
    public Guid Id { get; set; }
    public string RegisterId { get; set; } = "";
    public string KeyVersion { get; set; } = "";
    public string PublicKeyPem { get; set; } = "";
    public int ValidFromEpoch { get; set; }
    public long ValidFromNr { get; set; }
    public DateTime ValidFrom { get; set; }
    public DateTime? ReplacedAt { get; set; }
    public string Reason { get; set; } = "";
    public string? AppVersion { get; set; }
}
