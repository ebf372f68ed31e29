/*
 * Builds the semicolon-joined text that is signed for each cash transaction, and chains it to the
 * previous record by putting that record's signature first. Field order, invariant-culture
 * formatting and the fixed date and time patterns are all part of the signed text, so changing any
 * of them breaks verification of stored records. FromTransaction rebuilds the same text from a
 * saved transaction. TryParseTime reads times back in either the colon or the dot form.
 */
using System.Globalization;

namespace Pos.Domain.Signing;

/// <summary>
/// Signaturfelter for en trans-record. Streng ORDEN:
/// prev_sig;nr;trans_id;trans_type;trans_date;trans_time;emp_id;amount;amount_ex;register_id;cvr
/// Første record har prev_sig = "0". nrText = registerets visningsnummer (i så fald indgår NrText
/// i stedet for Nr).
/// </summary>
public sealed record SigningInput(
    string? PreviousSignature, long Nr, string TransId, Pos.Domain.Enums.TransType TransType,
    DateOnly TransDate, TimeOnly TransTime,
    string EmpId, long AmountInOre, long AmountExOre,
    string RegisterId, string Cvr, string? NrText = null)
{
    public const string FirstPreviousSignature = "0";
    public const char Separator = ';';

    public string Build()
    {
        // A non-empty NrText replaces the number, so a prefixed register signs "2-15" where a
        // plain one signs "15".
        var nrOrText = string.IsNullOrEmpty(NrText) ? Nr.ToString(CultureInfo.InvariantCulture) : NrText;
        // A null or empty previous signature becomes "0", which marks the first record of a chain.
        var parts = new[]
        {
            string.IsNullOrEmpty(PreviousSignature) ? FirstPreviousSignature : PreviousSignature,
            nrOrText,
            TransId,
            ((int)TransType).ToString(CultureInfo.InvariantCulture),
            DateText(TransDate),
            TimeText(TransTime),
            EmpId,
            Money.ToSafTDecimal(AmountInOre),
            Money.ToSafTDecimal(AmountExOre),
            RegisterId,
            Cvr,
        };
        // No field is escaped, so a field containing a semicolon would shift the apparent field
        // boundaries.
        return string.Join(Separator, parts);
    }
    /// <summary>Byg signingpayloaden fra en allerede lagret transaktion.</summary>
    public static SigningInput FromTransaction(Pos.Domain.Entities.CashTransaction t) => new(
        t.PreviousSignature, t.Nr, t.TransId, t.TransType, t.TransDate, t.TransTime,
        t.EmpId, t.AmountInOre, t.AmountExOre, t.RegisterId, t.CompanyCvr, t.NrText);
    public override string ToString() => Build();

    public static string DateText(DateOnly d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    public static string DateText(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    /// <summary>
    /// The colons are quoted so they stay literal, because an unquoted colon in a .NET format
    /// string stands for the culture's time separator.
    /// </summary>
    public static string TimeText(TimeOnly t) => t.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
    public static string TimeText(DateTime d) => d.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);

    /// <summary>
    /// Parser en signaturtid HH:mm:ss eller HH.mm.ss. Kolonformatet er kanonisk;
    /// punktum-formatet accepteres (legacySeparator = true), men bruges ikke til at
    /// bygge payloadens egen tidsstreng.
    /// </summary>
    public static bool TryParseTime(string? text, out TimeOnly time, out bool legacySeparator)
    {
        legacySeparator = false;
        // A null input becomes an empty string, so it simply fails both parse attempts instead of
        // throwing.
        var t = (text ?? "").Trim();
        // The colon form is tried first. For example, "09.05.30" fails here, then succeeds below
        // with legacySeparator set to true.
        if (TimeOnly.TryParseExact(t, "HH':'mm':'ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
        {
            return true;
        }
        if (!TimeOnly.TryParseExact(t, "HH'.'mm'.'ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
        {
            return false;
        }
        legacySeparator = true;
        return true;
    }

    public static bool TryParseTime(string? text, out TimeOnly time) => TryParseTime(text, out time, out _);
}
