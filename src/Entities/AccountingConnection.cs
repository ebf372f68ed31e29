/*
 * Holds the single record for an accounting integration's connection. It stores the provider,
 * encrypted secrets, plain settings and mapping as JSON strings, and the automatic-transfer
 * options. It also records the outcome of the last connection test and who last updated the
 * record.
 */
using System;

namespace Pos.Domain.Entities;

/// <summary>Regnskabsintegrationens forbindelse.</summary>
public class AccountingConnection
{
    /// <summary>
    /// Defaults to 1 rather than 0, so a new instance already carries that id.
    /// </summary>
    public int Id { get; set; } = 1;
    public string Provider { get; set; } = "";
    /// <summary>Udbyderens hemmeligheder, krypteret.</summary>
    public string? SecretsEncrypted { get; set; }
    /// <summary>Udbyderens konfiguration (ikke hemmelig).</summary>
    public string SettingsJson { get; set; } = "{}";
    /// <summary>
    /// Like SettingsJson, this defaults to an empty JSON object rather than null.
    /// </summary>
    public string MappingJson { get; set; } = "{}";
    public string TransferPeriod { get; set; } = "z";
    public bool AutoTransfer { get; set; }
    public bool AutoBook { get; set; }
    /// <summary>Første dag der overføres automatisk.</summary>
    public DateTime? AutoTransferFrom { get; set; }
    public int AutoTransferDelayMinutes { get; set; }
    /// <summary>Navnet på den organisation forbindelsen tilhører.</summary>
    public string? OrganizationName { get; set; }
    /// <summary>
    /// Stays null until a test is recorded.
    /// </summary>
    public DateTime? LastTestAt { get; set; }
    public bool LastTestOk { get; set; }
    public string? LastError { get; set; }
    public DateTime? FailureNotifiedAt { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? UpdatedBy { get; set; }
}
