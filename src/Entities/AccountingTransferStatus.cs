namespace Pos.Domain.Entities;

/// <summary>Where the transfer of a voucher to the accounting provider stands.</summary>
public enum AccountingTransferStatus
{
    Pending,
    Sending,
}
