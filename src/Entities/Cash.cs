namespace Pos.Domain.Entities;

/// <summary>
/// A committed cash register transaction — an immutable journal line.
/// Stored as JSON wire objects matching the SET Go TransRecord / Transaction DTOs.
/// </summary>
public class CashTransaction
{
    public Guid Id { get; set; }

    public Register? Register { get; set; }
    public string RegisterId { get; set; } = "";
    /// <summary>
    /// TransId is unique per register and is what other rows such as OrderClaim.TransId refer to.
    /// </summary>
    public string TransId { get; set; } = "";  // "T" + 12 hex — device record boundary
    public long Nr { get; set; }
    public string? NrText { get; set; }          // zero-padded display nr (SET Feature 1) — optional, ignored
    public string EmpId { get; set; } = "";
    public string CompanyCvr { get; set; } = "";
    public Pos.Domain.Enums.TransType TransType { get; set; }
    public DateTime TransDateTime { get; set; }

    public long AmountInOre { get; set; }          // incl. VAT
    public long AmountExOre { get; set; }          // excl. VAT
    public Pos.Domain.Enums.AmountType AmntTp { get; set; }

    public bool VoidTransaction { get; set; }
    public bool TrainingId { get; set; }  // SET OnlyTraining

    /// <summary>
    /// Each signature chains to the previous one; the first transaction on a register carries "0".
    /// </summary>
    public string Signature { get; set; } = "";        // Base64 RSA
    public string KeyVersion { get; set; } = "";
    public string CertificateData { get; set; } = "";  // Base64 cert DER
    /// <summary>
    /// Reordering or editing committed rows breaks the chain, since each row signs over its
    /// predecessor.
    /// </summary>
    public string PreviousSignature { get; set; } = "0";
    public Guid? CustomerId { get; set; }        // optional customer, for repeat customers and per-customer history
    public Guid? OrderId { get; set; }           // counter orders (/ordrer): the orders row this sale paid for
    /// <summary>
    /// Copied for display only; join on OrderId.
    /// </summary>
    public string? OrderNo { get; set; }         // denormalised ord_no from the orders row, NOT a join key
    /// <summary>Service transaction: the appointment this sale
    /// closed. ONE-DIRECTIONAL reference like OrderId — the appointment points at the
    /// transaction (Appointment.CompletedTransactionId) and no longer vice versa; a pointer back from the transaction row can come later, when
    /// something wants to ask.</summary>
    public Guid? AppointmentId { get; set; }

    /// <summary>The register's final receipt text for this sale — what was printed (or, from the
    /// web book, left unprinted) at the moment of sale: operator name, registered-email notice,
    /// and exactly the text shown on the screen at that moment. Stored so the same text can be
    /// shown again from the repeat-customer view. Optional (null for sales made before this),
    /// and ignored by the SET engine.</summary>
    public string? ReceiptText { get; set; }

    public DateTime ReceivedAt { get; set; } = DateTime.UtcNow;
    public List<TransactionLine> Lines { get; set; } = new();
    public List<TransactionPayment> Payments { get; set; } = new();
    public List<TransactionTip> Tips { get; set; } = new();

    /// <summary>
    /// Set once the Z entry is committed; a non-null value means the sale belongs to that closed
    /// report.
    /// </summary>
    public Guid? ZReportId { get; set; }   // null until the Z log entry is committed

    // ---- derived (mirror Go Transaction.TipsOre / RoundingOre / TransDate / TransTime) ----
    public long TipsOre => Tips.Sum(t => t.AmountOre);
    /// <summary>
    /// Payments minus amount and tips. Example: paid 10000, amount 9975, tips 0 gives 25. A
    /// transaction with no payments reports 0 rather than a negative value.
    /// </summary>
    public long RoundingOre => Payments.Count == 0 ? 0 : Payments.Sum(p => p.AmountOre) - AmountInOre - TipsOre;
    /// <summary>
    /// Date and time take TransDateTime as stored, with no time-zone conversion.
    /// </summary>
    public DateOnly TransDate => DateOnly.FromDateTime(TransDateTime);
    public TimeOnly TransTime => TimeOnly.FromDateTime(TransDateTime);
}

/// <summary>
/// One line of a cash transaction — mirrors Go TransactionLine (SET wire TransLine).
/// </summary>
public class TransactionLine
{
    public Guid Id { get; set; }
    public Guid CashTransactionId { get; set; }

    public int LineNo { get; set; }
    public Guid? ItemId { get; set; }        // register-side only; excluded from SET wire fields
    public string? Sku { get; set; }          // photo-able SKU (SET Feature 3) — optional, ignored
    public string Description { get; set; } = "";
    public int Qty { get; set; } = 1;         // SET P276

    public long UnitPriceOre { get; set; }  // P277
    /// <summary>
    /// AmountInOre and AmountExOre are line totals after discount, not per unit.
    /// </summary>
    public long AmountInOre { get; set; }   // P270
    public long AmountExOre { get; set; }   // P271
    public long DiscountOre { get; set; }   // P272
    /// <summary>
    /// Percent as a whole number; 25 is the default.
    /// </summary>
    public int VatRate { get; set; } = 25;  // P273

    public string? Note { get; set; }           // line note (SET Feature 4) — optional, ignored
    public string? AccountNumber { get; set; }  // posting account number (SET Feature 5) — optional, ignored

    public string? DiscountKind { get; set; }       // wire: discount_kind — SET Feature 7 — optional, ignored
    public string? DiscountLabel { get; set; }      // wire: discount_label — SET Feature 7
    public string? DiscountCategory { get; set; }   // wire: discount_category — SET Feature 7

    /// <summary>Register-side audit only: the discount preset a sale line was priced from,
    /// so the cash report credits the right preset even when several share a
    /// SET discount category. Not part of the SET wire format.</summary>
    public Guid? DiscountPresetId { get; set; }
    public Guid? CampaignId { get; set; }

    public string? LineKind { get; set; }
    /// <summary>The employee who performed the line.</summary>
    public string? StaffEmpId { get; set; }
}

/// <summary>A tip given with a cash transaction, and the employee it goes to.</summary>
public class TransactionTip
{
    public Guid Id { get; set; }
    public Guid CashTransactionId { get; set; }

    public long AmountOre { get; set; }
    /// <summary>
    /// The tip's recipient, which may differ from the transaction's EmpId.
    /// </summary>
    public string EmpId { get; set; } = "";
    public string Source { get; set; } = "manual";
}

/// <summary>
/// One payment of a cash transaction — mirrors Go TransactionPayment.
/// <see cref="PaymentType"/> maps 1:1 to the SET numeric <c>payment_type</c> codes
/// (1 Cash … 7 CustomerAccount) via <see cref="Pos.Domain.Enums.PaymentType"/>.
/// </summary>
public class TransactionPayment
{
    public Guid Id { get; set; }
    public Guid CashTransactionId { get; set; }

    public Pos.Domain.Enums.PaymentType PaymentType { get; set; }
    /// <summary>
    /// DKK øre even for a foreign-cash tender; the foreign amount lives in ForeignAmountMinor.
    /// </summary>
    public long AmountOre { get; set; }

    public string? TerminalRef { get; set; }    // optional, ignored by SET
    public string? CardBrand { get; set; }       // optional, ignored by SET
    public string? MaskedPan { get; set; }       // optional, ignored by SET
    /// <summary>
    /// Only set when PaymentType is the customer-account type.
    /// </summary>
    public Guid? CustomerId { get; set; }        // payment_type 7 only

    /// <summary>Terminal authorisation code — kept for reprints and
    /// Journalnote; null on manual card payments and on terminal failure (Fil).</summary>
    public string? AuthCode { get; set; }

    /// <summary>Terminal serial, from the start request or ack — hardware
    /// context for the owner looking back, like <see cref="CardBrand"/>; device-local.</summary>
    public string? TerminalId { get; set; }

    /// <summary>The terminal session's card currency — visa rail:
    /// the card's own currency for a multi-currency card, or the fallback one
    /// (<see cref="ForeignCurrency"/> again when set in the engine). A fact, not a preference.</summary>
    public string? CardCurrency { get; set; }

    /// <summary>The terminal's signed receipts as whole strings: kept verbatim
    /// so Journalnote reprints them literally, never reassembled from fields.</summary>
    public string? MerchantReceipt { get; set; }
    public string? CustomerReceipt { get; set; }

    /// <summary>The terminal session's id — claimed by the start request's
    /// ClientRequestId; the offline gas station's parked answer joins back here.</summary>
    public Guid? TerminalRequestId { get; set; }

    /// <summary>Foreign cash: the currency offered at the box, and the
    /// tendered amount IN it — minor units, two decimals for both ISK and EUR.
    /// <see cref="AmountOre"/> stays the DKK extent of the credit (the amount credited). The
    /// three fields are each set or all absent; null on every ordinary row.</summary>
    public string? ForeignCurrency { get; set; }
    /// <summary>
    /// ForeignCurrency, ForeignAmountMinor and ExchangeRate are set together or all left null.
    /// </summary>
    public long? ForeignAmountMinor { get; set; }
    /// <summary>Units of the foreign currency per krone (kursus), captured at payment.</summary>
    public decimal? ExchangeRate { get; set; }

    /// <summary>What went back in Danish krone and øre: the surplus when a
    /// foreign note is tendered above what a sale costs converts like the sale, surplus and all,
    /// so this stores the change DENOMINATION IN the foreign currency works out — handed over
    /// in krone when the till holds them, so this column is then None. Null on
    /// every row but a change-bearing foreign cash payment; never on a plain foreign tender.</summary>
    public long? ChangeDkkOre { get; set; }
}
