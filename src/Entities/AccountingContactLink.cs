namespace Pos.Domain.Entities;

/// <summary>Link between a POS customer and their contact in an accounting provider.</summary>
public class AccountingContactLink
{
    /// <summary>
    /// CustomerId and Provider together identify the link: one external contact per customer per
    /// provider.
    /// </summary>
    public Guid CustomerId { get; set; }
    public string Provider { get; set; } = "";   // "dinero" | "uniconta"
    public string ExternalId { get; set; } = "";
}
