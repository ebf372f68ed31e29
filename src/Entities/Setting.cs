/*
 * A key/value setting for a company, optionally narrowed to one shop, derived from SyncEntity.
 */
namespace Pos.Domain.Entities;

public class Setting : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid? ShopId { get; set; }

    public string Key { get; set; } = "";

    public string Value { get; set; } = "";
}
