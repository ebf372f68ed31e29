namespace Pos.Domain.Accounting;

/// <summary>En bilagslinje – signeret ørebeløb (positivt debet, negativt kredit) med evt. momskode.</summary>
public sealed record VoucherEntry(int Account, long AmountOre, string Text, string? VatCode = null);

/// <summary>En vedhæftet fil til et bilag.</summary>
public sealed record VoucherAttachment(string FileName, string? ContentType, byte[] Content);

/// <summary>Et udkast til et regnskabsbilag. <see cref="ExternalReference" /> identificerer bilaget i det eksterne system;
/// <see cref="BalancingAccount" /> er bilagets modkonto.</summary>
public sealed class AccountingVoucher
{
    public Guid? ShopId { get; set; }
    public DateOnly Date { get; set; }
    public int? BalancingAccount { get; set; }
    public List<VoucherEntry> Entries { get; set; } = new();
    public string Text { get; set; } = "";
    public string ExternalReference { get; set; } = "";
    /// <summary>
    /// Both sums are non-negative: entries of 5000 and -5000 give DebitOre 5000 and CreditOre 5000.
    /// </summary>
    public long DebitOre => Entries.Where((e) => e.AmountOre > 0).Sum((e) => e.AmountOre);

    public long CreditOre => -Entries.Where((e) => e.AmountOre < 0).Sum((e) => e.AmountOre);

    /// <summary>
    /// An empty voucher counts as balanced, since the sum over no entries is 0.
    /// </summary>
    public bool IsBalanced => Entries.Sum((e) => e.AmountOre) == 0;

    /// <summary>Vedhæftede filer til bilaget.</summary>
    public List<VoucherAttachment> Attachments { get; set; } = new();
}
