/*
 * Stores one register's setup as received, with its app version and platform. Json defaults to an
 * empty JSON object.
 */
namespace Pos.Domain.Entities;

public class RegisterSetupSnapshot
{
    public Guid CompanyId { get; set; }
    public string RegisterId { get; set; } = "";
    public DateTime ReceivedAt { get; set; }
    public string? AppVersion { get; set; }
    public string? Platform { get; set; }

    public string Json { get; set; } = "{}";
}
