using Pos.Domain.Entities;

namespace Pos.Domain.Accounting;

/// <summary>Udlæg/kasseudgifter som et udkast til udgiftsbilag: udgiften debiteres på den valgte udgiftskonto og
/// krediteres på kontoen for Pengeudtag.</summary>
public static class CashReceiptVoucher
{
    /// <summary>Bilagets eksterne reference, afledt af udlæggets id.</summary>
    public static string Reference(Guid receiptId) => "wellavex-r-" + receiptId.ToString("N");

    /// <summary>Bilagsteksten: dato og evt. udlæggets tekst.</summary>
    public static string Text(CashReceipt r) => $"Udlæg {r.Date:dd-MM-yyyy}" + (string.IsNullOrWhiteSpace(r.Text) ? "" : ": " + r.Text.Trim());

    /// <summary>Bygger bilaget; mangler beløb eller konti, returneres begrundelserne og ingen posteringer.</summary>
    public static ZVoucherBuilder.Result Build(CashReceipt r, AccountingMapping map)
    {
        var reasons = new List<string>();
        // All checks run before returning, so the caller gets every reason at once rather than
        // just the first.
        if (r.AmountOre <= 0) reasons.Add("Bilagets beløb skal være større end 0.");
        if (r.ExpenseAccount is not > 0) reasons.Add("Vælg udgiftskontoen for bilaget.");
        if (map.CashOutAccount is not > 0)
            reasons.Add("Der mangler en konto for Pengeudtag. Udfyld den under Regnskab · Kontoplan (udlægsbilag bogføres mod den).");
       
        var expenseAccount = r.ExpenseAccount;
        // Debiting and crediting the same account would give a balanced voucher with no effect, so
        // it is refused.
        if (expenseAccount is > 0 && expenseAccount == map.CashOutAccount)
            reasons.Add("Udgiftskontoen må ikke være kontoen for Pengeudtag – vælg kontoen for selve udgiften.");

        // The voucher header is built even when there are reasons, so callers always get the date,
        // text and reference; only the entries stay empty.
        var v = new AccountingVoucher { Date = r.Date, Text = Text(r), ExternalReference = Reference(r.Id), ShopId = r.ShopId, BalancingAccount = map.CashOutAccount };
        if (reasons.Count == 0)
        {
            var vat = string.IsNullOrWhiteSpace(r.VatCode) ? null : r.VatCode.Trim();
            // The null-forgiving accesses rely on the checks above: no reasons means both accounts
            // are positive.
            v.Entries.Add(new(expenseAccount!.Value, r.AmountOre, "Udgift", vat));
            // The credit mirrors the debit, so the voucher always balances: 12500 øre gives
            // entries of 12500 and -12500.
            v.Entries.Add(new(map.CashOutAccount!.Value, -r.AmountOre, "Pengeudtag", "none"));
        }
        return new(v, reasons);
    }
}
