namespace Pos.Domain.Entities;

/// <summary>A row that is transferred to the accounting provider as a voucher.</summary>
public interface ITransferRow
{
}
