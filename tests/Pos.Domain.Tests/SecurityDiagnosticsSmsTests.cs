/*
 * Covers role discount limits, the permission catalogue and role defaults, branch types and
 * feature overrides. It also covers error classification, fingerprinting and scrubbing, SMS alert
 * policy and texts, SMS length, numbers and the no-reply line, and Danish address parsing. Most
 * tests pin exact user-facing Danish messages and the order of validation messages, so changing a
 * text or the order in which checks run breaks them. JSON settings are checked in both directions:
 * strict FromJson throws ArgumentException with a joined message, while the OrEmpty and Effective
 * readers fall back to defaults. The alert tests share a fixed Now and quiet hours from 22 to 6
 * through the Decide helper.
 */
using Pos.Domain.Addresses;
using Pos.Domain.Branches;
using Pos.Domain.Diagnostics;
using Pos.Domain.Enums;
using Pos.Domain.Security;
using Pos.Domain.Sms;
using Pos.Domain.Ui;

namespace Pos.Domain.Tests;

/// <summary>Discount limits, permissions, branches, error classification and alerts, SMS texts, contrast and addresses.</summary>
public class SecurityDiagnosticsSmsTests
{
    [Fact]
    public void DiscountLimitsCheckEachKind()
    {
        // The legacy single percentage fills the manual, whole-sale and "rabat" category limits
        // alike. The limit is inclusive: 20 % passes and 20.5 % fails.
        var legacy = DiscountLimits.FromLegacy(20m);
        Assert.Equal("Manuel rabat over 20 %", legacy.Check("manual", null, null, 20.5m, 0));
        Assert.Equal("Rabat på hele salget over 20 %", legacy.Check("sale", null, null, 21m, 0));
        Assert.Null(legacy.Check("sale", null, null, 20m, 0));
        Assert.Equal(20m, legacy.Categories["rabat"].MaxPercent);

        // The arguments to Check are kind, category, preset id, percent and amount in øre.
        Guid allowed = Guid.NewGuid(), other = Guid.NewGuid();
        // With only an amount limit, a 99 % manual discount passes as long as the amount stays at
        // or below 5000 øre.
        var limits = new DiscountLimits { ManualAmountOre = 5000, AllowedPresetIds = [allowed], Categories = new() { ["rabat"] = new() { Allowed = false } } };
        Assert.StartsWith("Manuel rabat over 50", limits.Check("manual", null, null, 99m, 5001));
        Assert.Null(limits.Check("manual", null, null, 99m, 5000));
        // The preset id check runs before the category check: a preset outside AllowedPresetIds is
        // refused with the preset message even though its category is also blocked.
        Assert.Equal("Den faste rabat er ikke tilladt for rollen", limits.Check("preset", "rabat", other, 1m, 0));
        // Once categories are configured, an unknown category or no category at all is refused
        // even for an allowed preset. Empty limits refuse nothing.
        Assert.Equal("Rabat er ikke tilladt for rollen", limits.Check("preset", "ukendt", allowed, 1m, 0));
        Assert.Equal("Rabat er ikke tilladt for rollen", limits.Check("preset", null, null, 1m, 0));
        Assert.Null(new DiscountLimits().Check("preset", "rabat", other, 100m, 0));
        // Only manual, sale and preset discounts are limited. The other kinds pass with any
        // percent and amount.
        foreach (var kind in new[] { "customer", "campaign", "loyalty", "clipcard", "claim", "other" })
            Assert.Null(limits.Check(kind, null, null, 100m, 1_000_000));
        Assert.Equal("Manuel rabat over 12,5 %", new DiscountLimits { ManualPercent = 12.5m }.Check("manual", null, null, 13m, 0));
    }

    [Fact]
    public void DiscountLimitsReadWriteAndFallBack()
    {
        // FromJson collects every problem, in field order, into one ArgumentException message
        // instead of stopping at the first.
        var bad = "{\"manualPercent\":101,\"salePercent\":-1,\"manualAmountOre\":-5,\"categories\":{\"x\":{},\"rabat\":{\"maxPercent\":150}}}";
        Assert.Equal("Manuel rabat skal være mellem 0 og 100 %. Rabat på hele salget skal være mellem 0 og 100 %. Beløbsgrænsen kan ikke være negativ. Ukendt rabatkategori: x. Rabat: grænsen skal være mellem 0 og 100 %.",
            Assert.Throws<ArgumentException>(() => DiscountLimits.FromJson(bad)).Message);
        Assert.Equal("Rabatgrænserne kan ikke læses.", Assert.Throws<ArgumentException>(() => DiscountLimits.FromJson("{")).Message);
        // A JSON null gives empty limits instead of throwing.
        Assert.Null(DiscountLimits.FromJson("null").ManualPercent);
        // Effective falls back to the legacy percentage when the stored JSON is unreadable or
        // blank.
        Assert.Equal(15m, DiscountLimits.Effective("{bad", 15m).SalePercent);
        Assert.Equal(15m, DiscountLimits.Effective(" ", 15m).ManualPercent);
        var id = Guid.NewGuid();
        // Unlike FromJson, Effective drops the unknown category and removes duplicate preset ids,
        // so 2 ids become 1.
        var effective = DiscountLimits.Effective($"{{\"salePercent\":5,\"categories\":{{\"x\":{{\"maxPercent\":1}}}},\"allowedPresetIds\":[\"{id}\",\"{id}\"]}}", 15m);
        Assert.Equal((5m, 0, 1), (effective.SalePercent!.Value, effective.Categories.Count, effective.AllowedPresetIds!.Count));
        // ToJson drops the unknown category, uses camelCase names in a fixed order and writes null
        // limits out explicitly.
        var json = new DiscountLimits { ManualPercent = 10, Categories = new() { ["rabat"] = new() { Allowed = false }, ["x"] = new() } }.ToJson();
        Assert.Equal("{\"manualPercent\":10,\"manualAmountOre\":null,\"salePercent\":null,\"categories\":{\"rabat\":{\"allowed\":false,\"maxPercent\":null}},\"allowedPresetIds\":null}", json);
        Assert.False(DiscountLimits.FromJson(json).Categories["rabat"].Allowed);
    }

    [Fact]
    public void PermissionCatalogueAndRoleDefaults()
    {
        // The catalogue has 46 permissions without booking and 60 with it. Keys are
        // case-sensitive, and booking-only keys are left out of the non-booking list.
        Assert.Equal((46, 60), (Permissions.AllFor(false).Count, Permissions.AllFor(true).Count));
        Assert.Equal(("Sælge", "Salg", "pos"), (Permissions.Find("pos.sale")!.Label, Permissions.Find("pos.sale")!.Group, Permissions.Find("pos.sale")!.Area));
        Assert.True(Permissions.Find(Permissions.PosDiscountMaxPercent)!.HasLimit);
        Assert.Null(Permissions.Find("pos.Sale"));
        Assert.True(Permissions.IsKnown("bo.booking.health-log"));
        Assert.DoesNotContain("booking.edit", Permissions.AllKeysFor(false));

        // The role defaults in these cases are 14 for a clerk without booking and 17 with it. A
        // training clerk gets 15, including the training permission. A manager gets 45, or 59 with
        // booking, and never the training permission.
        var clerk = Permissions.DefaultsFor(ClerkRole.Clerk, booking: false);
        Assert.Equal(14, clerk.Count);
        Assert.DoesNotContain(Permissions.PosReportZ, clerk);
        // The booking flag defaults to true when it is left out.
        Assert.Equal(17, Permissions.DefaultsFor(ClerkRole.Clerk).Count);
        Assert.Contains(Permissions.BookingJournal, Permissions.DefaultsFor(ClerkRole.Clerk));
        var training = Permissions.DefaultsFor(ClerkRole.Training, booking: false);
        Assert.Equal(15, training.Count);
        Assert.Contains(Permissions.PosTraining, training);
        var manager = Permissions.DefaultsFor(ClerkRole.Manager, booking: false);
        Assert.Equal(45, manager.Count);
        Assert.DoesNotContain(Permissions.PosTraining, manager);
        Assert.Contains(Permissions.BoSupportAll, manager);
        Assert.Equal(59, Permissions.DefaultsFor(ClerkRole.Manager, booking: true).Count);
        Assert.Contains(Permissions.BoBookingHealthLog, Permissions.DefaultsFor(ClerkRole.Manager, booking: true));
        // The owner's defaults are the same list instance as the catalogue's key list, so callers
        // must not modify it.
        Assert.Same(Permissions.AllKeysFor(false), Permissions.DefaultsFor(ClerkRole.Owner, booking: false));
        Assert.Equal(60, Permissions.DefaultsFor(ClerkRole.Owner).Count);
    }

    [Fact]
    public void BranchTypesNormaliseAndDefault()
    {
        // Type keys are case-sensitive: "Cafe" is unknown, and like null it falls back to renseri.
        Assert.Equal(("renseri", "renseri", "cafe"), (BranchTypes.Normalize("Cafe"), BranchTypes.Normalize(null), BranchTypes.Normalize("cafe")));
        Assert.False(BranchTypes.IsValid(null));
        Assert.True(BranchTypes.IsValid("service"));
        Assert.True(BranchTypes.IsSalon("skonhed"));
        Assert.False(BranchTypes.IsSalon("andet"));
        // Appointments are added to a salon type's default features only when booking is on, and a
        // non-salon type never gets them.
        Assert.Equal(["quickKeys", "anonymousSale"], BranchTypes.DefaultFeatures("frisor", booking: false));
        Assert.Equal(["quickKeys", "anonymousSale", "appointments"], BranchTypes.DefaultFeatures("skonhed", booking: true));
        Assert.Equal(["quickKeys", "anonymousSale"], BranchTypes.DefaultFeatures("cafe", booking: true));
        Assert.Equal(7, BranchTypes.All.Count);
    }

    [Fact]
    public void FeatureOverridesReadWriteAndApply()
    {
        // ToJson drops unknown keys such as x and y, removes duplicates and does not keep the
        // input order.
        Assert.Equal("{\"on\":[\"orders\",\"quickKeys\"],\"off\":[]}", new FeatureOverrides { On = ["quickKeys", "x", "orders", "quickKeys"], Off = ["y"] }.ToJson());
        // Strict reading rejects unknown keys, while FromJsonOrEmpty returns empty lists for
        // broken or null input.
        Assert.Equal("Ukendt funktion: x.", Assert.Throws<ArgumentException>(() => FeatureOverrides.FromJson("{\"on\":[\"tags\"],\"off\":[\"x\"]}")).Message);
        Assert.Equal("Funktionerne kan ikke læses.", Assert.Throws<ArgumentException>(() => FeatureOverrides.FromJson("{")).Message);
        Assert.Equal(["tags"], FeatureOverrides.FromJson("{\"on\":[\"tags\"]}").On);
        Assert.Empty(FeatureOverrides.FromJsonOrEmpty("{").On);
        Assert.Empty(FeatureOverrides.FromJsonOrEmpty(null).Off);
        // Effective starts from the type's defaults, adds On and removes Off. barcodeFirst is in
        // both lists and ends up off, and the unknown x is ignored.
        var overrides = new FeatureOverrides { On = ["barcodeFirst", "x"], Off = ["tags", "barcodeFirst"] };
        Assert.Equal(["orders", "customerAccounts", "quickKeys", "anonymousSale"], FeatureOverrides.Effective("renseri", overrides));
        // Without overrides the defaults include appointments, unlike DefaultFeatures with booking
        // off.
        Assert.Equal(["quickKeys", "anonymousSale", "appointments"], FeatureOverrides.Effective("frisor", null));
    }

    [Fact]
    public void ErrorClassificationRules()
    {
        // The arguments are kind, exception type, message and stack. The kind is trimmed and read
        // without regard to case, and an explicit crash kind wins over a disk-full message.
        Assert.Equal(new ErrorClassification("crash", ErrorSeverity.Critical, true, "Programmet stoppede på en uventet fejl"), ErrorClassifier.Classify(" CRASH ", "HttpRequestException", "disk is full", null));
        Assert.Equal(new ErrorClassification("server-fatal", ErrorSeverity.Critical, true, "En serverproces stoppede"), ErrorClassifier.Classify("server-fatal", null, null, null));
        // A malformed-database message marks a database fault even when the exception type is a
        // network one.
        Assert.Equal(new ErrorClassification("database", ErrorSeverity.Critical, true, "Databasen er beskadiget eller fuld"), ErrorClassifier.Classify("error", "System.Net.Http.HttpRequestException", "SQLite Error 11: database disk image is malformed", null));
        Assert.Equal(new ErrorClassification("disk", ErrorSeverity.Critical, true, "Disken er fuld"), ErrorClassifier.Classify("sync", "IOException", "No space left on device", null));
        // PostgreSQL problems are spotted by the Npgsql exception type or by an Npgsql frame in
        // the stack. A plain "Connection refused" without either stays a report-only error.
        Assert.Equal(new ErrorClassification("database", ErrorSeverity.Critical, true, "PostgreSQL svarer ikke"), ErrorClassifier.Classify("error", "Npgsql.NpgsqlException", "Connection refused", null));
        Assert.Equal(new ErrorClassification("database", ErrorSeverity.Critical, true, "PostgreSQL svarer ikke"), ErrorClassifier.Classify("error", "System.Exception", "too many clients already", "   at Npgsql.Connector.Open()"));
        Assert.Equal(new ErrorClassification("error", ErrorSeverity.Error, false, "Kun rapport"), ErrorClassifier.Classify("error", "System.Exception", "Connection refused", null));
        // An empty kind with a socket exception is classified as a network warning, but an
        // explicit payment-unknown kind outranks it.
        Assert.Equal(new ErrorClassification("network", ErrorSeverity.Warning, false, "Kun rapport (netværk)"), ErrorClassifier.Classify("", "System.Net.Sockets.SocketException", "x", null));
        Assert.Equal(new ErrorClassification("payment-unknown", ErrorSeverity.Critical, true, "Betaling med ukendt resultat"), ErrorClassifier.Classify("payment-unknown", "SocketException", "x", null));
        var stack = "   at Pos.Domain.Signing.RsaSignatureChain.Sign(RSA key) in C:\\x.cs:line 12";
        // A stack frame in the signing code turns a ui-error into a critical signing fault, and an
        // outbox frame likewise gives journal.
        Assert.Equal(new ErrorClassification("signing", ErrorSeverity.Critical, true, "Fejl i journal, signering, SAF-T eller signaturkæde"), ErrorClassifier.Classify("ui-error", "NullReferenceException", "x", stack));
        Assert.Equal("journal", ErrorClassifier.Classify("error", null, null, "   at Pos.Windows.Data.OutboxCleanup.Run()").Kind);
        Assert.Equal("chain", ErrorClassifier.Classify("chain", null, null, null).Kind);
        Assert.Equal(new ErrorClassification("journal", ErrorSeverity.Critical, true, "Fejl i journal, signering, SAF-T eller signaturkæde"), ErrorClassifier.Classify("journal", "System.TimeoutException", "x", null));
        // The disk kind without a message uses the 90 % warning text rather than the disk-full
        // one.
        Assert.Equal(new ErrorClassification("disk", ErrorSeverity.Critical, true, "Disken er over 90 % fuld"), ErrorClassifier.Classify("disk", null, null, null));
        Assert.Equal(new ErrorClassification("validation", ErrorSeverity.Warning, false, "Kun rapport (validering)"), ErrorClassifier.Classify("error", "System.ArgumentNullException", "x", null));
        Assert.Equal(new ErrorClassification("printer", ErrorSeverity.Warning, false, "Kun rapport"), ErrorClassifier.Classify("printer", null, null, null));
        Assert.Equal(new ErrorClassification("ui-error", ErrorSeverity.Error, false, "Kun rapport (programmet kørte videre)"), ErrorClassifier.Classify("ui-error", null, null, null));
        Assert.True(ErrorClassifier.IsCriticalKind("outbox-stuck"));
        Assert.False(ErrorClassifier.IsCriticalKind("printer"));
        // Severity parsing trims, ignores case and accepts warn and fatal as aliases. Unknown text
        // and null both read as Error.
        Assert.Equal((ErrorSeverity.Warning, ErrorSeverity.Critical, ErrorSeverity.Info, ErrorSeverity.Error, ErrorSeverity.Error),
            (ErrorClassifier.ParseSeverity(" WARN "), ErrorClassifier.ParseSeverity("fatal"), ErrorClassifier.ParseSeverity("info"), ErrorClassifier.ParseSeverity("x"), ErrorClassifier.ParseSeverity(null)));
        // Escalation starts at 10 occurrences.
        Assert.False(ErrorClassifier.Escalates(9));
        Assert.True(ErrorClassifier.Escalates(10));
    }

    /// <summary>
    /// Fixed UTC instant used for all alert decisions.
    /// </summary>
    static readonly DateTime Now = new(2026, 1, 5, 12, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// This fixes quiet hours at 22 to 6 and defaults to a critical error with a phone number set.
    /// It also assumes no earlier alert, none sent today and midday.
    /// </summary>
    static AlertVerdict Decide(bool critical = true, bool escalated = false, bool ignored = false, bool hasPhone = true, DateTime? last = null, int today = 0, bool overflowSent = false, int hour = 12) =>
        ErrorAlertPolicy.Decide(critical, escalated, ignored, hasPhone, Now, last, today, overflowSent, hour, 22, 6);

    [Fact]
    public void AlertPolicyDecides()
    {
        // Checks run in order: not critical, ignored, no phone, then an alert less than 6 hours
        // old. An alert exactly 6 hours old no longer blocks a new one.
        Assert.Equal(new AlertVerdict(AlertDecision.None, "Kun rapport"), Decide(critical: false));
        Assert.Equal(new AlertVerdict(AlertDecision.None, "Fejlen ignoreres"), Decide(ignored: true));
        Assert.Equal(new AlertVerdict(AlertDecision.None, "Intet alarmnummer"), Decide(hasPhone: false));
        Assert.Equal(new AlertVerdict(AlertDecision.None, "Allerede alarmeret inden for 6 timer"), Decide(last: Now.AddHours(-6).AddTicks(1)));
        // A critical error is sent even inside quiet hours. An escalated non-critical error is
        // held back at 23 and sent at 6, because the end hour is outside the quiet period.
        Assert.Equal(new AlertVerdict(AlertDecision.Send, "Kritisk fejl"), Decide(last: Now.AddHours(-6), hour: 23));
        Assert.Equal(new AlertVerdict(AlertDecision.None, "Stille periode"), Decide(critical: false, escalated: true, hour: 23));
        Assert.Equal(new AlertVerdict(AlertDecision.Send, "Gentaget fejl"), Decide(critical: false, escalated: true, hour: 6));
        // At 10 alerts today a single overflow notice goes out, and after that notice has been
        // sent nothing more is sent that day.
        Assert.Equal(new AlertVerdict(AlertDecision.Overflow, "Dagens maksimum er nået"), Decide(today: 10));
        Assert.Equal(new AlertVerdict(AlertDecision.None, "Dagens maksimum er nået"), Decide(today: 11, overflowSent: true));
        // Quiet hours wrap past midnight, with the start hour inclusive and the end hour
        // exclusive. Equal hours or a null start mean no quiet period.
        Assert.True(ErrorAlertPolicy.InQuietHours(0, 22, 6));
        Assert.False(ErrorAlertPolicy.InQuietHours(21, 22, 6));
        Assert.True(ErrorAlertPolicy.InQuietHours(9, 9, 17));
        Assert.False(ErrorAlertPolicy.InQuietHours(17, 9, 17));
        Assert.False(ErrorAlertPolicy.InQuietHours(22, 22, 22));
        Assert.False(ErrorAlertPolicy.InQuietHours(23, null, 6));
    }

    [Fact]
    public void OperatorAlertTextFitsOneGsmMessage()
    {
        // The component key becomes a readable till name. The till id and message are trimmed, and
        // the fixed suffix pointing to the error reports always ends the text.
        Assert.EndsWith(" fejl: Kasse Windows K1 - Disken er fuld. Se admin > Fejlrapporter.", OperatorAlertText.For("pos-windows", " K1 ", "Disken er fuld.\n"));
        // The brand prefix is read from the Test text up to its first space, so this test does not
        // depend on its value.
        var brand = OperatorAlertText.Test[..OperatorAlertText.Test.IndexOf(' ')];
        var longText = OperatorAlertText.For("pos-windows", null, new string('x', 200));
        var header = brand + " fejl: Kasse Windows - ";
        // A long message is cut and ends with "..." so that header, text and suffix fill exactly
        // 160 characters, one GSM-7 part.
        Assert.Equal(header + new string('x', 160 - header.Length - OperatorAlertText.Suffix.Length - 3) + "..." + OperatorAlertText.Suffix, longText);
        Assert.Equal(new SmsLength(SmsEncoding.Gsm7, 160, 1), SmsText.Measure(longText));
        // Typographic quotes, dashes, braces and the ellipsis are swapped for plain GSM-7
        // characters, and € and ^ become "?".
        Assert.Equal("\"Hej\" - (x) ? ? 'a'...", OperatorAlertText.Gsm("“Hej” – {x} € ^ ‘a’…"));
    }

    [Fact]
    public void FingerprintIgnoresNumbersAndLineNumbers()
    {
        // A frame keeps only the dotted method name, without "at", its parameters or file and
        // line. Digits in names become #, so E2 becomes E#. Lines that are not frames are skipped,
        // and both \r\n and \n are handled.
        Assert.Equal(["A.B.C", "D.E#.F"], ErrorFingerprint.TopFrames("   at A.B.C(Int32 x) in f.cs:line 42\r\n   at D.E2.F()\nnot a frame"));
        Assert.Single(ErrorFingerprint.TopFrames("at A()\nat B()", 1));
        Assert.Empty(ErrorFingerprint.TopFrames(null));
        var one = ErrorFingerprint.Compute("server", "error", "X", "   at A.B.C() in f.cs:line 1", "m");
        // The fingerprint is 16 lowercase hex characters. Line numbers and the message do not
        // change it when a stack is present, but the component does.
        Assert.Matches("^[0-9a-f]{16}$", one);
        Assert.Equal(one, ErrorFingerprint.Compute("server", "error", "X", "   at A.B.C() in f.cs:line 99", "other"));
        Assert.NotEqual(one, ErrorFingerprint.Compute("admin", "error", "X", "   at A.B.C() in f.cs:line 1", "m"));
        // Without a stack the message is used, but its numbers are ignored, so 30s and 45s match.
        Assert.Equal(ErrorFingerprint.Compute("server", "error", null, null, "timeout after 30s"), ErrorFingerprint.Compute("server", "error", null, null, "timeout after 45s"));
        Assert.NotEqual(ErrorFingerprint.Compute("server", "error", null, null, "timeout"), ErrorFingerprint.Compute("server", "error", null, null, "refused"));
    }

    [Fact]
    public void ScrubMasksPersonalDataAndSecrets()
    {
        // The phone number is reduced to its digits with only the last two kept, the e-mail
        // becomes [e-mail] and the password value becomes [skjult].
        Assert.Equal("Ring ********78 eller skriv til [e-mail], password=[skjult]",
            ErrorReportScrubber.Scrub("Ring +45 12 34 56 78 eller skriv til anna@salon.dk, password=hemmelig"));
        Assert.Equal("header Bearer [skjult]", ErrorReportScrubber.Scrub("header Bearer abcdefgh123"));
        // A long query-string value is masked with ***, a card number becomes [kortnr] and a
        // CPR-style number becomes [cpr].
        Assert.Equal("/status?k=*** kort [kortnr] cpr [cpr]", ErrorReportScrubber.Scrub("/status?k=ABCDEFGHJK234567 kort 4111 1111 1111 1111 cpr 010190-1234"));
        // A long lowercase hex id is hidden, while an upper-case identifier with underscores is
        // left alone.
        Assert.Equal("id [skjult] ok ORDER_LINE_V2_ABCDEFGHIJKLMNOPQRSTUVWXYZ_X1", ErrorReportScrubber.Scrub("id a1b2c3d4e5f6a7b8c9d0e1f2a3b4c5d6e7f8 ok ORDER_LINE_V2_ABCDEFGHIJKLMNOPQRSTUVWXYZ_X1"));
        Assert.Equal("", ErrorReportScrubber.Scrub(null));
        // Short numbers and clock times are not treated as personal data.
        Assert.Equal("ordre 1234 kl 10:30", ErrorReportScrubber.Scrub("ordre 1234 kl 10:30"));
    }

    [Fact]
    public void ErrorLabels()
    {
        // An unknown kind gets the generic "Fejl" label. A blank component is "Ukendt", and an
        // unknown component is returned as it is.
        Assert.Equal(("Signaturkæde", "Fejl", "Fejl"), (ErrorKinds.Label("chain"), ErrorKinds.Label("error"), ErrorKinds.Label("nyt")));
        Assert.Equal(("Kasse iOS", "Ukendt", "robot"), (ErrorComponents.Label("pos-ios"), ErrorComponents.Label(" "), ErrorComponents.Label("robot")));
        // The platform suffix of the till version is trimmed and matched without regard to case,
        // and a null version counts as Windows.
        Assert.Equal(("pos-android", "pos-ios", "pos-windows"), (ErrorComponents.ForTillVersion("3.1-Android "), ErrorComponents.ForTillVersion("3.1-ios"), ErrorComponents.ForTillVersion(null)));
    }

    [Fact]
    public void SmsLengthAndEncoding()
    {
        // Danish letters are in the GSM-7 basic set, so the text is 9 characters in one part.
        Assert.Equal(new SmsLength(SmsEncoding.Gsm7, 9, 1), SmsText.Measure("Hej Søren"));
        // Above 160 GSM-7 characters, each part holds 153. € is an extension character and counts
        // 2, so 305 + 2 = 307 characters need 3 parts.
        Assert.Equal(new SmsLength(SmsEncoding.Gsm7, 161, 2), SmsText.Measure(new string('a', 161)));
        Assert.Equal(new SmsLength(SmsEncoding.Gsm7, 307, 3), SmsText.Measure(new string('a', 305) + "€"));
        Assert.Equal(153, SmsText.Measure(new string('a', 161)).PerPart);
        // An emoji forces UCS-2 and counts as two characters: "Hej " is 4, plus 2, making 6.
        Assert.Equal(new SmsLength(SmsEncoding.Ucs2, 6, 1), SmsText.Measure("Hej 😀"));
        // ç is not GSM-7, so the UCS-2 limit of 70 applies. 71 characters need 2 parts of 67.
        Assert.Equal((2, 67), (SmsText.Measure(new string('ç', 71)).Parts, SmsText.Measure(new string('ç', 71)).PerPart));
        // Null measures as 0 characters in one part.
        Assert.Equal(new SmsLength(SmsEncoding.Gsm7, 0, 1), SmsText.Measure(null!));
        Assert.True(SmsText.IsGsm7("æøå ÆØÅ {€}"));
        Assert.False(SmsText.IsGsm7("ç"));
    }

    [Fact]
    public void SmsNumbersNormaliseAndMask()
    {
        // Punctuation is stripped and Danish numbers get +45, whether they were written with +45,
        // 45 or 0045.
        Assert.Equal("+4512345678", SmsNumber.Normalize("(+45) 12-34.56.78"));
        Assert.Equal("+4512345678", SmsNumber.Normalize("4512345678"));
        Assert.Equal("+4512345678", SmsNumber.Normalize("0045 12 34 56 78"));
        // Foreign numbers are accepted only with allowInternational. A country code starting with
        // 0 and a 7-digit number are rejected.
        Assert.Null(SmsNumber.Normalize("0046 70 123 45 67"));
        Assert.Equal("+46701234567", SmsNumber.Normalize("0046 70 123 45 67", allowInternational: true));
        Assert.Null(SmsNumber.Normalize("+0701234567", allowInternational: true));
        Assert.Null(SmsNumber.Normalize("1234567"));
        // A Danish number must be +45 followed by exactly 8 digits.
        Assert.True(SmsNumber.IsDanish("+4512345678"));
        Assert.False(SmsNumber.IsDanish("+451234567"));
        // Masking trims the input, drops the + and 00 and hides all digits except the last two, so
        // the result "********78" is 8 stars and 78. An input of two digits or fewer is fully
        // hidden.
        Assert.Equal(("********78", "*78", "**"), (SmsNumber.Mask(" +004512345678 "), SmsNumber.Mask("178"), SmsNumber.Mask("12")));
    }

    [Fact]
    public void NoReplyLineRenderAppendAndValidate()
    {
        // The arguments are company template, shop template, shop name and shop phone. With no
        // template, the default line uses the trimmed name and the phone formatted in pairs.
        Assert.Equal("Svar ikke på denne SMS. Kontakt Salon på 12 34 56 78.", SmsNoReply.Render(null, null, " Salon ", "+45 12345678"));
        // A template that needs {phone} is skipped when there is no phone. The next template is
        // used, or the default without contact details.
        Assert.Equal("Svar ikke på denne SMS. Kontakt os.", SmsNoReply.Render(" ", "Ring {phone}", null, null));
        Assert.Equal("Skriv til Salon", SmsNoReply.Render("Ring {phone}", "Skriv til {shop}", "Salon", " "));
        // Line breaks and runs of spaces in the rendered line collapse into single spaces.
        Assert.Equal("Hilsen Salon tak", SmsNoReply.Render("Hilsen {shop}\n\n  tak", null, "Salon", null));
        // A Danish number loses 0045 and is grouped in pairs, a foreign number is only trimmed and
        // a blank one gives null.
        Assert.Equal(("12 34 56 78", "+46 70 123", (string?)null), (SmsNoReply.FormatPhone("0045 12345678"), SmsNoReply.FormatPhone(" +46 70 123 "), SmsNoReply.FormatPhone(" ")));

        var line = SmsNoReply.Render(null, null, "Salon", "12345678")!;
        // The line is appended after a newline when it fits. Otherwise the short line is used, or
        // no line at all, and the flag reports that the full line was not used.
        Assert.Equal(new SmsNoReplyResult(new string('a', 100) + "\n" + line, line, false), SmsNoReply.Append(new string('a', 100), line, 1));
        Assert.Equal(new SmsNoReplyResult(new string('a', 120) + "\n" + SmsNoReply.ShortLine, SmsNoReply.ShortLine, true), SmsNoReply.Append(new string('a', 120), line, 0));
        Assert.Equal(new SmsNoReplyResult(new string('a', 150), null, true), SmsNoReply.Append(new string('a', 150), line, 1));
        // A text that already ends with a newline does not get a second one, and an empty text
        // gets no line.
        Assert.Equal(new SmsNoReplyResult("a\n" + line, line, false), SmsNoReply.Append("a\n", line, 1));
        Assert.Equal(new SmsNoReplyResult("", null, false), SmsNoReply.Append("", line, 1));

        // Placeholders other than {shop} and {phone} are reported. With allowPhone false, {phone}
        // is reported as well.
        Assert.Equal(["Ukendt felt {x}: brug {shop} og {phone}."], SmsNoReply.Validate("Hej {shop} {x} {phone}"));
        Assert.Equal(["Feltet {x} kan ikke bruges her: brug {shop}.", "Feltet {phone} kan ikke bruges her: brug {shop}."], SmsNoReply.Validate("Hej {shop} {x} {phone}", allowPhone: false));
        Assert.Equal(["Skriv en tekst til linjen."], SmsNoReply.Validate(" "));
        Assert.Equal(["Teksten må højst være 160 tegn."], SmsNoReply.Validate(new string('a', 161)));
        Assert.Equal(["Navn i SMS må ikke indeholde { } eller linjeskift."], SmsNoReply.ValidateShopName("Salon {x}"));
        // Each character that needs UCS-2 is listed once even if it repeats, while é is accepted
        // as GSM-7.
        Assert.Equal(["Navn i SMS indeholder tegn, som SMS ikke kan sende billigt (Ć). Brug almindelige bogstaver."], SmsNoReply.ValidateShopName("ĆaféĆ"));
        Assert.Equal(["Navn i SMS må højst være 60 tegn."], SmsNoReply.ValidateShopName(new string('a', 61)));
        Assert.Empty(SmsNoReply.ValidateShopPhone("+46 70 123 45 67"));
        Assert.Equal(["Telefon i SMS skal være et telefonnummer (8 cifre eller +landekode)."], SmsNoReply.ValidateShopPhone("abc"));
        // The first name and phone pair with a non-blank name is used, trimmed. If every name is
        // blank, both values are null.
        Assert.Equal(("Salon", "1"), SmsNoReply.ShopContact(" ", null, " Salon ", "1", "Firma", "2"));
        Assert.Equal((null, null), SmsNoReply.ShopContact(null, null, null, null, " ", null));
    }

    [Fact]
    public void NoReplyCompanySettingRoundTrip()
    {
        // Mode is stored as a number: 1 is own text and 2 is off. Off is written without text, an
        // unknown number reads as Default and broken JSON gives the default setting.
        var own = SmsNoReplyCompanySetting.FromJsonOrDefault("{\"mode\":1,\"text\":\"Hej\"}");
        Assert.Equal((SmsNoReplyMode.Own, "egen tekst: \"Hej\""), (own.Mode, own.Describe()));
        Assert.Equal("{\"mode\":1,\"text\":\"Hej\"}", own.ToJson());
        Assert.Equal("{\"mode\":2}", new SmsNoReplyCompanySetting { Mode = SmsNoReplyMode.Off }.ToJson());
        Assert.Equal("ingen linje", SmsNoReplyCompanySetting.FromJsonOrDefault("{\"mode\":2}").Describe());
        Assert.Equal(SmsNoReplyMode.Default, SmsNoReplyCompanySetting.FromJsonOrDefault("{\"mode\":9,\"text\":\"x\"}").Mode);
        Assert.Equal("standard", SmsNoReplyCompanySetting.FromJsonOrDefault("{").Describe());
    }

    [Fact]
    public void ContrastAndAddresses()
    {
        // The ratio passes when it reaches the required minimum, so 4.5 against 4.5 is fine and
        // 4.49 fails.
        Assert.True(new ContrastCheck("tekst", "#000", "#fff", 4.5, 4.5).Ok);
        Assert.False(new ContrastCheck("tekst", "#777", "#fff", 4.49, 4.5).Ok);

        // Parsing trims the text and joins a number and its letter ("12 B" becomes "12B"). It
        // takes the floor without its dot, then the door, postal code and city. The Line form
        // rebuilds only street, number, floor and door.
        var a = DanishAddressText.Parse(" Vestergade 12 B, 2. tv, 8000 Aarhus C ");
        Assert.Equal(new AddressSuggestion("Vestergade 12 B, 2. tv, 8000 Aarhus C", "Vestergade", "12B", "2", "tv", "8000", "Aarhus C"), a);
        Assert.Equal("Vestergade 12B, 2. tv", a.Line);
        // "st." is read as the floor "st", in the same way as a numbered floor.
        var st = DanishAddressText.Parse("Nørregade 3, st. th, 8000 Aarhus C");
        Assert.Equal(("st", "th"), (st.Floor, st.Door));
        // A part between the street and the postal code that is neither a floor nor a door is left
        // out.
        var town = DanishAddressText.Parse("Hovedgaden 5, Vejby, 3210 Vejby Strand");
        Assert.Equal(("Hovedgaden", "5", null, null, "3210", "Vejby Strand"), (town.Street, town.Number, town.Floor, town.Door, town.PostalCode, town.City));
        // Text that cannot be parsed is kept whole as the street, with no number or postal code.
        Assert.Equal(("Ukendt sted", null, null), (DanishAddressText.Parse("Ukendt sted").Street, DanishAddressText.Parse("Ukendt sted").Number, DanishAddressText.Parse("Ukendt sted").PostalCode));
        // Line skips blank parts and trims what it keeps.
        Assert.Equal(("Gade 1", "Gade, tv", "Gade 2, 1."), (DanishAddressText.Line(" Gade ", "1", " ", null), DanishAddressText.Line("Gade", null, null, " tv "), DanishAddressText.Line("Gade", "2", "1.", null)));
        // CleanQuery collapses all whitespace to single spaces. A result that is too short or
        // empty, and null, give null, and long text is cut to 73 characters.
        Assert.Null(DanishAddressText.CleanQuery(" a\n  "));
        Assert.Equal("a b c", DanishAddressText.CleanQuery("a\tb  c"));
        Assert.Equal(73, DanishAddressText.CleanQuery(new string('x', 100))!.Length);
        Assert.Null(DanishAddressText.CleanQuery(null));
    }
}
