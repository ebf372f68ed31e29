namespace Pos.Domain.Entities;

/// <summary>External storefront mapping: a slug naming a shop in its URLs.</summary>
public class ShopSlug
{
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }

    /// <summary>
    /// Part of URLs, so changing it changes the shop's public addresses.
    /// </summary>
    public string Slug { get; set; } = "";

    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
