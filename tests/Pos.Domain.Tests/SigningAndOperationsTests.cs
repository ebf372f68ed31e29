/*
 * Unit tests for the point-of-sale domain rules: the signed payload and RSA signature chain,
 * register numbering, printer addresses and receipt-print settings, stock deltas, commission, tip
 * and cash rounding, attachment typing, garment condition and claim labels, and pickup reminders.
 * Every test builds its values inline and asserts exact outputs, so the expected strings and
 * numbers serve as worked examples of each rule. The signing tests share one RSA key and one fixed
 * transaction, created through the two static members below.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Pos.Domain.Entities;
using Pos.Domain.Enums;
using Pos.Domain.Orders;
using Pos.Domain.Payments;
using Pos.Domain.Printing;
using Pos.Domain.Signing;
using Pos.Domain.Staff;
using Pos.Domain.Stock;

namespace Pos.Domain.Tests;

/// <summary>Signing, numbering, printing, stock, commission, tips and orders.</summary>
public class SigningAndOperationsTests
{
    /// <summary>
    /// One key for the whole class, so a signature made in one assertion can be checked against the
    /// PEM or certificate exported from the same key in another.
    /// </summary>
    static readonly RSA Key = RsaSignatureChain.CreateKey();

    /// <summary>
    /// Builds the signing input from a fixed return-payment transaction; passing nrText replaces
    /// the plain number 12 in the payload, which the verification test uses to show that a changed
    /// field breaks the signature.
    /// </summary>
    static SigningInput Input(string? nrText = null) => SigningInput.FromTransaction(new CashTransaction
    {
        PreviousSignature = "abc=", Nr = 12, NrText = nrText, TransId = "T00A", TransType = TransType.ReturnPayment,
        TransDateTime = new DateTime(2026, 4, 1, 23, 5, 9), EmpId = "E7", AmountInOre = -2500, AmountExOre = -2000, RegisterId = "K2", CompanyCvr = "87654321",
    });

    /// <summary>
    /// The payload joins the fields with semicolons in a fixed order: previous signature, number,
    /// id, type code, date, time, employee, amounts, register and company number. Amounts in øre
    /// become kroner with two decimals, so -2500 turns into -25.00.
    /// </summary>
    [Fact]
    public void SigningPayloadFromTransaction()
    {
        Assert.Equal("abc=;12;T00A;2;2026-04-01;23:05:09;E7;-25.00;-20.00;K2;87654321", Input().Build());
        Assert.Equal("abc=;2-12;T00A;2;2026-04-01;23:05:09;E7;-25.00;-20.00;K2;87654321", Input("2-12").ToString());
        Assert.Equal(("2026-04-01", "23:05:09"), (SigningInput.DateText(new DateTime(2026, 4, 1, 23, 5, 9)), SigningInput.TimeText(new DateTime(2026, 4, 1, 23, 5, 9))));
        // The time parser accepts the dotted form with surrounding spaces and flags it as legacy,
        // while the colon form is not legacy; a single-digit hour without seconds and null are
        // both rejected.
        Assert.True(SigningInput.TryParseTime(" 08.30.00 ", out var t, out var legacy));
        Assert.Equal((new TimeOnly(8, 30), true), (t, legacy));
        Assert.True(SigningInput.TryParseTime("08:30:00", out _, out legacy));
        Assert.False(legacy);
        Assert.False(SigningInput.TryParseTime("8:30", out _));
        Assert.False(SigningInput.TryParseTime(null, out _));
    }

    /// <summary>
    /// Signing and verification round-trip through the exported PEM, and a snapshot from the
    /// development source reports a development certificate.
    /// </summary>
    [Fact]
    public void SignatureChainSignsAndVerifies()
    {
        var pem = RsaSignatureChain.ExportPublicKeyPem(Key);
        var snapshot = new SigningKeySnapshot(Key, RsaSignatureChain.OwnKeyVersion(pem), "", pem, "", SigningKeySource.Development, null, null);
        var signature = snapshot.Sign(Input());
        Assert.True(snapshot.IsDevCertificate);
        // Verify uses the payload rebuilt from the same transaction; the "2-12" variant changes
        // the number field, so the same signature fails.
        Assert.True(RsaSignatureChain.Verify(pem, Input().Build(), signature));
        Assert.False(RsaSignatureChain.Verify(pem, Input("2-12").Build(), signature));
        // A malformed or blank signature makes Verify return false rather than throw.
        Assert.False(RsaSignatureChain.Verify(Key, Input().Build(), "not base64!"));
        Assert.False(RsaSignatureChain.Verify(Key, Input().Build(), " "));
        // The key version is 16 characters long and stays the same when the PEM has surrounding
        // whitespace or newlines.
        Assert.Equal(16, snapshot.KeyVersion.Length);
        Assert.Equal(snapshot.KeyVersion, RsaSignatureChain.OwnKeyVersion("\n" + pem + "  "));

        // ImportPublicKey accepts a public key PEM, a certificate PEM and a private key PEM; a key
        // from a different RSA pair rejects the signature.
        using var imported = RsaSignatureChain.ImportPublicKey(pem);
        Assert.True(RsaSignatureChain.Verify(imported, Input().Build(), signature));
        // The self-signed certificate wraps the shared key, so a signature made by the snapshot
        // still verifies through the public key read from the certificate.
        var request = new CertificateRequest("CN=Kasse", Key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        using var fromCert = RsaSignatureChain.ImportPublicKey(cert.ExportCertificatePem());
        Assert.True(RsaSignatureChain.Verify(fromCert, Input().Build(), signature));
        using var other = RsaSignatureChain.ImportPublicKey(RsaSignatureChain.ExportPrivateKeyPem(RSA.Create(2048)));
        Assert.False(RsaSignatureChain.Verify(other, Input().Build(), signature));
    }

    /// <summary>
    /// IsPrefixed matches case-sensitively. NrText and SwitchText build the register-number text
    /// from the register and the running number.
    /// </summary>
    [Fact]
    public void RegisterNumberingAndTransactionClasses()
    {
        Assert.True(RegisterNumbering.IsPrefixed("prefixed"));
        Assert.False(RegisterNumbering.IsPrefixed("Prefixed"));
        Assert.Equal("3-42", RegisterNumbering.NrText(3, 42));
        Assert.Equal("Nummerering skiftet til 3-<løbenummer> fra nr 3-100", RegisterNumbering.SwitchText(3, 100));
        // Transaction types fall into sale, return and cash-management groups; IsDefined rejects
        // enum values outside the declared members, including negative ones.
        Assert.True(TransType.ProFormaSale.IsSale());
        Assert.True(TransType.Sales.IsSale());
        Assert.True(TransType.ReturnProducts.IsReturn());
        Assert.True(TransType.FloatCheck.IsCashManagement());
        Assert.False(TransType.ReceivingPayment.IsCashManagement());
        Assert.False(((TransType)99).IsDefined());
        Assert.True(PaymentType.CustomerAccount.IsDefined());
        Assert.False(((PaymentType)6).IsDefined());
        Assert.False(((EventType)(-1)).IsDefined());
    }

    /// <summary>
    /// Holds a single enum property so the tests can deserialize the printer connection type
    /// through System.Text.Json.
    /// </summary>
    private sealed record Wire(PrinterConnectionType Type);

    /// <summary>
    /// The converter accepts a number inside a string and the alias "bluetooth", which maps to Usb.
    /// A JSON boolean throws JsonException.
    /// </summary>
    [Fact]
    public void PrinterConnectionJsonReadsNamesAndNumbers()
    {
        Assert.Equal(PrinterConnectionType.Serial, JsonSerializer.Deserialize<Wire>("{\"Type\":\"2\"}")!.Type);
        Assert.Equal(PrinterConnectionType.Usb, JsonSerializer.Deserialize<Wire>("{\"Type\":\"bluetooth\"}")!.Type);
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Wire>("{\"Type\":true}"));
        Assert.Equal("register", PrinterScopes.For(PrinterConnectionType.Usb));
    }

    /// <summary>
    /// COM ports are trimmed, lose the device-path prefix and leading zeros, and are upper-cased;
    /// COM0, embedded spaces and other port kinds give null.
    /// </summary>
    [Fact]
    public void PrinterAddresses()
    {
        Assert.Equal("COM7", PrinterAddress.NormalizeComPort(@" \\.\com07 "));
        Assert.Null(PrinterAddress.NormalizeComPort("COM0"));
        Assert.Null(PrinterAddress.NormalizeComPort("COM 1"));
        Assert.Null(PrinterAddress.NormalizeComPort("LPT1"));
        // The serial number is trimmed when formatted. On parse, everything after the third colon
        // is the serial, so "A:B" stays whole. A failed parse resets vid, pid and serial to 0, 0
        // and null.
        Assert.Equal("usbprint:04b8:0202:SN1", PrinterAddress.FormatUsbPrint(0x04b8, 0x0202, " SN1 "));
        Assert.True(PrinterAddress.TryParseUsbPrint("USBPRINT:04b8:0202:A:B", out var vid, out var pid, out var serial));
        Assert.Equal((0x04b8, 0x0202, "A:B"), (vid, pid, serial));
        Assert.False(PrinterAddress.TryParseUsbPrint("usbprint:04b8:zz", out vid, out pid, out serial));
        Assert.Equal((0, 0, (string?)null), (vid, pid, serial));
        Assert.Equal("04B8:0202", PrinterAddress.VidPid("usbprint:04b8:0202:"));
        // Describe adds port 9100 to a network host that has no port. A serial baud of 0 shows
        // 115200. COM names are upper-cased, while "ttyS0" keeps its case.
        Assert.Equal("printer.local:9100", PrinterAddress.Describe(PrinterConnectionType.Network, "printer.local", null));
        Assert.Equal("COM3 · 115200", PrinterAddress.Describe(PrinterConnectionType.Serial, "com3", 0));
        Assert.Equal("ttyS0 · 9600", PrinterAddress.Describe(PrinterConnectionType.Serial, "ttyS0", 9600));
        Assert.Equal("USB direkte · 04B8:0202", PrinterAddress.Describe(PrinterConnectionType.UsbDirect, "usbprint:04b8:0202", null));
        Assert.True(PrinterAddress.IsDirect(PrinterConnectionType.UsbDirect));
        Assert.False(PrinterAddress.IsDirect(PrinterConnectionType.Usb));
    }

    /// <summary>
    /// An unknown mode falls back to "always", and askSeconds is clamped to 0..120, so 500 becomes
    /// 120 and -5 becomes 0.
    /// </summary>
    [Fact]
    public void ReceiptPrintSettingClampsAndDefaultsPerBranch()
    {
        Assert.Equal("{\"mode\":\"always\",\"askSeconds\":120}", new ReceiptPrintSettings { Mode = "x", AskSeconds = 500 }.ToJson());
        var read = ReceiptPrintSettings.FromJsonOrDefault("{\"mode\":\"never\",\"askSeconds\":-5}");
        Assert.Equal(("never", 0), (read.Mode, read.AskSeconds));
        // A non-numeric askSeconds leaves the mode at "always", and the JSON literal null gives
        // the default of 10 seconds. IsValidJson accepts out-of-range seconds because they are
        // clamped; blank text is rejected.
        Assert.Equal(("always", 10), (ReceiptPrintSettings.FromJsonOrDefault("{\"askSeconds\":\"5\"}").Mode, ReceiptPrintSettings.FromJsonOrDefault("null").AskSeconds));
        Assert.True(ReceiptPrintSettings.IsValidJson("{\"mode\":\"never\",\"askSeconds\":999}"));
        Assert.False(ReceiptPrintSettings.IsValidJson(" "));
        // Only "frisor" defaults to asking; another branch or null defaults to "always".
        Assert.Equal(("ask", "always", "always"), (ReceiptPrintSettings.DefaultModeFor("frisor"), ReceiptPrintSettings.DefaultModeFor("renseri"), ReceiptPrintSettings.DefaultModeFor(null)));
    }

    /// <summary>
    /// Sales and services move stock by the negated quantity, so selling 2 gives -2 and -3 gives
    /// +3; a product return with -2 gives +2.
    /// </summary>
    [Fact]
    public void StockDeltasAndLowLevels()
    {
        Assert.Equal(-2, StockRules.DeltaFor(TransType.Sale, 2, false, false, null));
        Assert.Equal(3, StockRules.DeltaFor(TransType.Services, -3, false, false, null));
        Assert.Equal(2, StockRules.DeltaFor(TransType.ReturnProducts, -2, false, false, null));
        // Either boolean flag, the "giftCardSale" kind or a cash-management type gives no stock
        // movement.
        Assert.Equal(0, StockRules.DeltaFor(TransType.Sales, 2, true, false, null));
        Assert.Equal(0, StockRules.DeltaFor(TransType.Sales, 2, false, true, null));
        Assert.Equal(0, StockRules.DeltaFor(TransType.Sales, 2, false, false, "giftCardSale"));
        Assert.Equal(0, StockRules.DeltaFor(TransType.Withdrawal, 2, false, false, null));
        // Stock is low at or below the threshold, and with no threshold a level of zero counts as
        // low.
        Assert.True(StockRules.IsLow(3, 3));
        Assert.False(StockRules.IsLow(4, 3));
        Assert.True(StockRules.IsLow(0, null));
        // Labels fall back to the code itself for unknown codes and to "" for null; IsKnown is
        // case-sensitive.
        Assert.Equal(("Varemodtagelse", "x", "Bogført", "Svind", "fri tekst", ""), (StockMovementKinds.Label("receipt"), StockMovementKinds.Label("x"),
            StockCountStatuses.Label(StockCountStatuses.Posted), StockReasons.Label("svind"), StockReasons.Label("fri tekst"), StockReasons.Label(null)));
        Assert.False(StockReasons.IsKnown("Svind"));
    }

    /// <summary>
    /// A rule for the employee wins over a rule for the role. With no employee match the role rule
    /// applies, and with neither match the result is null.
    /// </summary>
    [Fact]
    public void CommissionRulesPickPersonBeforeRole()
    {
        var role = Guid.NewGuid();
        var rules = CommissionRules.FromJsonOrEmpty($"{{\"Rules\":[{{\"roleId\":\"{role}\",\"servicePct\":5}},{{\"EmpId\":\"E1\",\"servicePct\":10,\"productPct\":2.5}}]}}");
        Assert.Empty(rules.Validate());
        Assert.Equal(10, rules.For("E1", role)!.ServicePct);
        Assert.Equal(5, rules.For("", role)!.ServicePct);
        Assert.Null(rules.For("E2", null));
        // E9 falls back to the role rule: 5 % of 1010 is 50.5, which rounds to 51. E1 earns 10 %
        // of 1000 on services plus 2.5 % of 1000 on products, 100 + 25 = 125. A null rule pays 0.
        Assert.Equal(51, CommissionRules.Commission(rules.For("E9", role), 1010, 0));
        Assert.Equal(125, CommissionRules.Commission(rules.For("E1", null), 1000, 1000));
        Assert.Equal(0, CommissionRules.Commission(null, 1000, 1000));
        // Serialisation leaves out a null employee id, and the rules survive a round trip.
        // Unparseable JSON yields an empty rule set.
        Assert.DoesNotContain("empId\":null", rules.ToJson());
        Assert.Equal(2, CommissionRules.FromJsonOrEmpty(rules.ToJson()).Rules.Count);
        Assert.Empty(CommissionRules.FromJsonOrEmpty("{x").Rules);

        // Validate reports each problem once, in a fixed order: a rule naming both employee and
        // role or neither, a percentage outside 0..100, then duplicate employees and duplicate
        // roles.
        var bad = new CommissionRules { Rules = [new() { EmpId = "E1", RoleId = role, ServicePct = 101 }, new() { EmpId = "E1" }, new() { RoleId = role }, new() { RoleId = role }] };
        Assert.Equal(["En provisionsregel skal gælde én medarbejder eller én rolle", "Provision skal være mellem 0 og 100 %",
                      "En medarbejder kan kun have én provisionsregel", "En rolle kan kun have én provisionsregel"], bad.Validate());
    }

    /// <summary>
    /// Tips are split in proportion to the line amounts. 100 over A 200 and a blank-employee line
    /// of 100 gives A 67, and the blank line's 33 goes to the fallback employee C; the zero-amount
    /// B line is dropped.
    /// </summary>
    [Fact]
    public void TipsSplitToTheOre()
    {
        Assert.Equal([("A", 67L), ("C", 33L)], TipSplit.ByLines(100, "C", [("A", 200), (" ", 100), ("B", 0)]));
        // For -100 the split is -66 and -34, and the trailing space in "B " is trimmed. When every
        // line is zero, the whole tip goes to the fallback, and a zero tip gives an empty list.
        Assert.Equal([("A", -66L), ("B", -34L)], TipSplit.ByLines(-100, "C", [("A", 200), ("B ", 100)]));
        Assert.Equal([("C", 100L)], TipSplit.ByLines(100, "C", [("A", 0)]));
        Assert.Empty(TipSplit.ByLines(0, "C", [("A", 10)]));
        // An equal split gives the leftover øre to the earliest names. -2 over three people gives
        // -1, -1, and c, whose share is zero, is left out.
        Assert.Equal([("a", 4L), ("b", 3L), ("c", 3L)], TipSplit.Equally(10, ["a", "b", "c"]));
        Assert.Equal([("a", -4L), ("b", -3L), ("c", -3L)], TipSplit.Equally(-10, ["a", "b", "c"]));
        Assert.Equal([("a", -1L), ("b", -1L)], TipSplit.Equally(-2, ["a", "b", "c"]));
        // The percentage tip lands on whole hundreds of øre: 10 % of 12345 gives 1200, a small
        // non-zero tip of 10 % of 300 rises to 100, and 0 % gives 0.
        Assert.Equal(1200, TipSplit.FromPercent(12345, 10));
        Assert.Equal(100, TipSplit.FromPercent(300, 10));
        Assert.Equal(0, TipSplit.FromPercent(300, 0));
        // Cash rounding goes to the nearest step, with halves away from zero (1225 to 1250, -1225
        // to -1250, 1224 to 1200); a step of 0 leaves the amount unchanged.
        Assert.Equal((1250L, -1250L, 1200L, 1234L), (CashRounding.Round(1225, 50), CashRounding.Round(-1225, 50), CashRounding.Round(1224, 50), CashRounding.Round(1234, 0)));
    }

    [Fact]
    public void AttachmentFileTypesFromMagicBytes()
    {
        // The file type is read from the leading bytes, not from a name. The allowed types depend
        // on the attachment kind: a PDF is accepted for a cash receipt but not for an order line,
        // and an eight-byte slice of the PNG sample is not recognised.
        byte[] jpeg = [0xFF, 0xD8, 0xFF, 0xE0], png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0], pdf = "%PDF-1.7"u8.ToArray();
        Assert.Equal("image/jpeg", AttachmentKinds.FileType(jpeg, AttachmentKinds.Claim));
        Assert.Equal("image/png", AttachmentKinds.ImageType(png));
        Assert.Equal("application/pdf", AttachmentKinds.FileType(pdf, AttachmentKinds.CashReceipt));
        Assert.Null(AttachmentKinds.FileType(pdf, AttachmentKinds.OrderLine));
        Assert.Null(AttachmentKinds.ImageType(png[..8]));
        Assert.True(AttachmentKinds.IsKnown("cash-receipt"));
        Assert.True(AttachmentKinds.IsKnown("customer-photo"));
        Assert.True(AttachmentKinds.IsPersonal(AttachmentKinds.CustomerPhoto));
        // Each kind has its own retention period, and an unknown kind falls back to 180 days.
        Assert.Equal((2557, 180), (AttachmentKinds.RetentionDays("cash-receipt"), AttachmentKinds.RetentionDays("x")));
    }

    /// <summary>
    /// A JSON round trip cleans the condition: unknown and repeated codes are dropped, control
    /// characters and spaces are stripped from the brand, and empty or repeated photo ids are
    /// removed.
    /// </summary>
    [Fact]
    public void GarmentConditionCleansAndSummarises()
    {
        var photo = Guid.NewGuid();
        var condition = new GarmentCondition { Codes = ["hole", "x", "stain", "hole"], Brand = " Boss\u0007 ", RiskAccepted = true, Text = "Syning\nløs", Photos = [photo, Guid.Empty, photo] };
        var clean = GarmentCondition.FromJson(condition.ToJson())!;
        Assert.Equal(["stain", "hole"], clean.Codes);
        Assert.Equal(("Boss", 1), (clean.Brand, clean.Photos.Count));
        // The summary joins labelled parts with " · " and replaces the newline in the text with a
        // space. The tag text appends the risk flag and can run each part through a transform.
        Assert.Equal("Plet, Hul · Mærke: Boss · Kunden accepterer risikoen · Syning løs · 1 foto", clean.Summary());
        Assert.Equal("Plet, Hul, Risiko", clean.TagText());
        Assert.Equal("PLET, HUL, RISIKO", clean.TagText(s => s.ToUpperInvariant()));
        // ToJson returns null when nothing is left after cleaning, FromJson returns null for
        // broken JSON, and Clean cuts the colour to 40 characters.
        Assert.Null(new GarmentCondition { Codes = ["x"], Brand = " " }.ToJson());
        Assert.Null(GarmentCondition.FromJson("{broken"));
        Assert.Equal(new string('c', 40), new GarmentCondition { Colour = new string('c', 50) }.Clean().Colour);
        // Normalize writes lower-case keys and empty code and photo lists, and leaves out the
        // empty brand.
        Assert.Equal("{\"codes\":[],\"riskAccepted\":true,\"photos\":[]}", GarmentCondition.Normalize("{\"riskAccepted\":true,\"brand\":\"\"}"));
    }

    /// <summary>
    /// Label lookups return the code for unknown values and "" for null. Only final statuses count
    /// as outcomes, and compensation lines are matched by their lower-camel code alone.
    /// </summary>
    [Fact]
    public void ClaimVocabulary()
    {
        Assert.Equal(("Gratis omgang", "zzz", ""), (ClaimStatuses.Label("redo"), ClaimStatuses.Label("zzz"), ClaimStatuses.Label(null)));
        Assert.True(ClaimStatuses.IsOutcome("rejected"));
        Assert.False(ClaimStatuses.IsOutcome("open"));
        Assert.True(ClaimStatuses.IsKnown("open"));
        Assert.Equal(("Krympet / misfarvet", "andet?"), (ClaimReasons.Label("shrunk"), ClaimReasons.Label("andet?")));
        Assert.Equal("shrunk", ClaimReasons.All[2].Code);
        Assert.False(ClaimReasons.IsKnown(null));
        Assert.Equal(("Manglende knap", "rip"), (GarmentConditionCodes.Label("missingButton"), GarmentConditionCodes.Label("rip")));
        Assert.True(ClaimLineKinds.IsCompensation("claimCompensation"));
        Assert.DoesNotContain("ClaimCompensation", ClaimLineKinds.All);
    }

    /// <summary>
    /// JSON keys are matched without regard to case, so "ReminderDays" binds. With the first
    /// reminder unsent, day 20 still gives reminder 1. Once it is sent, reminder 2 is due from day
    /// 14. With both sent, nothing is due.
    /// </summary>
    [Fact]
    public void PickupRemindersDeadlinesAndTexts()
    {
        var s = OrderPickupSettings.FromJson("{\"ReminderDays\":7,\"secondReminderDays\":14,\"disposeAfterDays\":30}");
        var received = new DateTime(2026, 7, 1, 15, 0, 0);
        Assert.Equal(0, s.DueReminder(received, received.AddDays(6), false, false));
        Assert.Equal(1, s.DueReminder(received, received.AddDays(20), false, false));
        Assert.Equal(2, s.DueReminder(received, received.AddDays(14), true, false));
        Assert.Equal(0, s.DueReminder(received, received.AddDays(20), true, true));
        // A second reminder with no first reminder set never becomes due.
        Assert.Equal(0, new OrderPickupSettings { SecondReminderDays = 1 }.DueReminder(received, received.AddDays(5), false, false));
        // The deadline is the received date plus 30 days with the time dropped: 1 July plus 30 is
        // 31 July. It is null when no disposal period is set.
        Assert.Equal(new DateTime(2026, 7, 31), s.Deadline(received));
        Assert.Null(new OrderPickupSettings().Deadline(received));
        Assert.Equal("Afhentes senest 31-07-2026. Uafhentede ting kan derefter bortskaffes.", s.ReceiptText(received));
        Assert.Equal("Påmindelse nr. 2 fra Rens: ordre 42 venter stadig på at blive afhentet. Afhentes senest 31-07-2026.", OrderPickupSettings.ReminderText(2, "Rens", "42", s.Deadline(received)));
        Assert.Equal("Påmindelse fra Rens: ordre 42 er klar og venter på at blive afhentet.", OrderPickupSettings.ReminderText(1, "Rens", "42", null));
        // With the second argument null, the reminder base is the third argument.
        Assert.Equal(received.AddDays(2), OrderPickupSettings.ReminderBase(received, null, received.AddDays(2)));
        Assert.True(s.AnyOn);

        // Validate lists each range violation (1..730 days) and ordering rule. FromJson throws an
        // ArgumentException that carries the message, and it rejects the JSON literal null.
        Assert.Equal(["Påmind efter skal være mellem 1 og 730 dage", "Anden påmindelse efter skal være mellem 1 og 730 dage", "Anden påmindelse skal komme efter den første"],
            new OrderPickupSettings { ReminderDays = 0, SecondReminderDays = 0 }.Validate());
        Assert.Equal(["Afhentningsfrist skal være mellem 1 og 730 dage", "Anden påmindelse kræver en første påmindelse"], new OrderPickupSettings { SecondReminderDays = 3, DisposeAfterDays = 731 }.Validate());
        Assert.Equal("Anden påmindelse skal komme efter den første", Assert.Throws<ArgumentException>(() => OrderPickupSettings.FromJson("{\"reminderDays\":5,\"secondReminderDays\":5}")).Message);
        Assert.Equal("orders.pickup er tom.", Assert.Throws<ArgumentException>(() => OrderPickupSettings.FromJson("null")).Message);
        Assert.False(OrderPickupSettings.IsValidJson("{"));
        // FromJsonOrDefault drops an invalid value instead of throwing, and ToJson output reads
        // back unchanged.
        Assert.Null(OrderPickupSettings.FromJsonOrDefault("{\"reminderDays\":0}").ReminderDays);
        Assert.Equal(7, OrderPickupSettings.FromJson(s.ToJson()).ReminderDays);
    }
}
