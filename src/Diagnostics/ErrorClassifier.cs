namespace Pos.Domain.Diagnostics;

/// <summary>
/// The outcome of classifying one error: its kind, its severity, whether it is critical, and the
/// reason shown to the operator.
/// </summary>
public sealed record ErrorClassification(
    string Kind,
    ErrorSeverity Severity,
    bool Critical,
    string Reason);

public static class ErrorClassifier
{
    // One tag per code area. The first code that appears in the top frames of the stack wins.
    private static readonly (string Code, string Tag)[] CriticalCode =
    [
        ("Pos.Windows.Services.Journal", "journal"),
        ("Pos.Windows.Services.Signing", "signing"),
        ("Pos.Windows.Services.SafT", "saft"),
        ("Pos.Windows.Data.OutboxCleanup", "journal"),
        ("Pos.Windows.Data.SchemaUpgrader", "database"),
        ("Pos.Infrastructure.Saft", "saft"),
        ("SafTExportService", "saft"),
        ("Pos.Infrastructure.Signing", "signing"),
        ("Pos.Domain.Signing", "signing"),
        ("SignatureChain", "chain"),
        ("ChainVerif", "chain"),
        ("VerifyChain", "chain"),
    ];

    private static readonly string[] DatabaseFatalText =
    [
        "database disk image is malformed", "file is not a database", "database or disk is full",
        "SQLite Error 11", "SQLite Error 13", "SQLite Error 26", "SQLite Error 10",
        "disk I/O error", "SQLITE_CORRUPT", "SQLITE_FULL", "SQLITE_NOTADB",
        "SQLiteFullException", "SQLiteDatabaseCorruptException", "SQLiteDiskIOException",
    ];

    private static readonly string[] PostgresDownText =
    [
        "Failed to connect to", "Connection refused", "the database system is starting up",
        "the database system is shutting down", "too many clients already",
        "terminating connection due to administrator command",
    ];

    private static readonly string[] DiskFullText =
    [
        "There is not enough space on the disk", "No space left on device", "ENOSPC", "disk is full",
    ];

    /// <summary>Expected when the internet drops. Warning, never Critical.</summary>
    private static readonly string[] NetworkTypes =
    [
        "HttpRequestException", "SocketException", "WebException", "TimeoutException",
        "TaskCanceledException", "UnknownHostException", "ConnectException", "SocketTimeoutException",
        "NoRouteToHostException", "SSLException", "SSLHandshakeException", "WebSocketException",
    ];

    /// <summary>Bad operator or user input. Report only, never critical.</summary>
    private static readonly string[] ValidationTypes =
    [
        "ArgumentException", "ArgumentNullException", "ArgumentOutOfRangeException", "ValidationException",
        "FormatException", "IllegalArgumentException", "NumberFormatException",
    ];

    /// <summary>Escalates when the same error occurs this many times within EscalateWindow.</summary>
    public const int EscalateCount = 10;

    public const int Server500SpikeLimit = 20;
    public const int DiskUsedPercentLimit = 90;
    public static readonly TimeSpan EscalateWindow = TimeSpan.FromHours(1);
    public static readonly TimeSpan Server500SpikeWindow = TimeSpan.FromMinutes(5);
    public static readonly TimeSpan OutboxStuckAfter = TimeSpan.FromMinutes(30);

    private static bool Has(string? text, IEnumerable<string> needles) => !string.IsNullOrEmpty(text)
        && needles.Any(n => text.Contains(n, StringComparison.OrdinalIgnoreCase));

    private static bool TypeIs(string? type, IEnumerable<string> names) => !string.IsNullOrEmpty(type)
        && names.Any(n => type.EndsWith(n, StringComparison.Ordinal));

    public static bool IsCriticalKind(string kind) => kind != null && ErrorKinds.Critical.Contains(kind);

    public static ErrorClassification Classify(string kind, string? exceptionType, string? message, string? stack)
    {
        // Normalize the kind so an uppercase kind from a hand-written call still matches the same rules
        // instead of falling through to the default.
        kind = string.IsNullOrWhiteSpace(kind) ? "error" : kind.Trim().ToLowerInvariant();
        var text = exceptionType + "\n" + message + "\n" + stack;

        // Crash and server-fatal are decided before any text is inspected, so they keep their own
        // kind even when the message also matches a database, disk or network rule.
        if (kind == "crash") return new ErrorClassification(kind, ErrorSeverity.Critical, true, "Programmet stoppede på en uventet fejl");
        if (kind == "server-fatal") return new ErrorClassification(kind, ErrorSeverity.Critical, true, "En serverproces stoppede");

        // Order matters: database and disk text are checked before the network rule, so a corrupt
        // database reported through an HttpRequestException still comes out Critical rather than
        // as a network warning.
        if (Has(text, DatabaseFatalText)) return new ErrorClassification("database", ErrorSeverity.Critical, true, "Databasen er beskadiget eller fuld");
        if (Has(text, DiskFullText)) return new ErrorClassification("disk", ErrorSeverity.Critical, true, "Disken er fuld");
        // The PostgreSQL rule applies only when the type or the stack points at Npgsql. A driver
        // error whose text matches none of PostgresDownText falls through to the later rules.
        if (TypeIs(exceptionType, ["NpgsqlException", "PostgresException"]) || Has(stack, ["Npgsql."]))
        {
            if (Has(text, PostgresDownText)) return new ErrorClassification("database", ErrorSeverity.Critical, true, "PostgreSQL svarer ikke");
        }
        // A network exception type downgrades the error to a warning unless the caller already
        // named one of the kinds that are critical by themselves (ErrorKinds.Critical). Those
        // reach the journal rule or the switch below instead.
        if (TypeIs(exceptionType, NetworkTypes) && !IsCriticalKind(kind))
        {
            return new ErrorClassification("network", ErrorSeverity.Warning, false, "Kun rapport (netværk)");
        }

        if (kind is "journal" or "signing" or "saft" or "chain")
        {
            return new ErrorClassification(kind, ErrorSeverity.Critical, true, "Fejl i journal, signering, SAF-T eller signaturkæde");
        }
        // The first entry whose code appears in the top 30 frames decides the tag.
        // "Pos.Windows.Data.OutboxCleanup" maps to "journal", not to its own tag.
        foreach (var (code, tag) in CriticalCode)
        {
            // The match is ordinal and case-sensitive on frame text. A null or empty stack skips
            // every entry.
            if (!string.IsNullOrEmpty(stack) && ErrorFingerprint.TopFrames(stack, 30).Any(f => f.Contains(code, StringComparison.Ordinal)))
            {
                return new ErrorClassification(tag, ErrorSeverity.Critical, true, "Fejl i journal, signering, SAF-T eller signaturkæde");
            }
        }

        switch (kind)
        {
            case "sync-rejected": return new ErrorClassification(kind, ErrorSeverity.Critical, true, "Serveren afviste kassens transaktioner");
            case "outbox-stuck": return new ErrorClassification(kind, ErrorSeverity.Critical, true, "Kassens kø er ikke sendt i over 30 minutter");
            case "database": return new ErrorClassification(kind, ErrorSeverity.Critical, true, "Databasefejl");
            case "disk": return new ErrorClassification(kind, ErrorSeverity.Critical, true, $"Disken er over {DiskUsedPercentLimit} % fuld");
            case "payment-unknown": return new ErrorClassification(kind, ErrorSeverity.Critical, true, "Betaling med ukendt resultat");
            case "server-500-spike": return new ErrorClassification(kind, ErrorSeverity.Critical, true, $"Over {Server500SpikeLimit} serverfejl på 5 minutter");
        }

        if (kind is "printer" or "sms") return new ErrorClassification(kind, ErrorSeverity.Warning, false, "Kun rapport");
        // A network exception type has already returned above whatever the kind, so here only the
        // kind "network" is left to match.
        if (kind == "network" || TypeIs(exceptionType, NetworkTypes)) return new ErrorClassification("network", ErrorSeverity.Warning, false, "Kun rapport (netværk)");
        if (kind == "validation" || TypeIs(exceptionType, ValidationTypes)) return new ErrorClassification("validation", ErrorSeverity.Warning, false, "Kun rapport (validering)");
        if (kind is "ui-error" or "server-error") return new ErrorClassification(kind, ErrorSeverity.Error, false, "Kun rapport (programmet kørte videre)");
        return new ErrorClassification("error", ErrorSeverity.Error, false, "Kun rapport");
    }

    /// <summary>
    /// The count is compared as given, with no window check here. The caller must count occurrences
    /// within EscalateWindow. Ten or more escalate, so nine never do.
    /// </summary>
    public static bool Escalates(int occurrencesWithinHour) => occurrencesWithinHour >= EscalateCount;

    /// <summary>info/warning/error/critical, anything else is error.</summary>
    public static ErrorSeverity ParseSeverity(string? s) => (s ?? "").Trim().ToLowerInvariant() switch
    {
        "info" => ErrorSeverity.Info,
        "warning" or "warn" => ErrorSeverity.Warning,
        "critical" or "fatal" => ErrorSeverity.Critical,
        _ => ErrorSeverity.Error,
    };
}

public sealed record AlertVerdict(AlertDecision Decision, string Reason);

/// <summary>
/// Decides whether an alert SMS goes out for one error, given earlier alerts, the daily cap and
/// quiet hours.
/// </summary>
public static class ErrorAlertPolicy
{
    /// <summary>Maximum alert SMS per day before a single overflow SMS is sent instead.</summary>
    public const int DailyMax = 10;

    /// <summary>At most one alert each 6 h per fingerprint.</summary>
    public static readonly TimeSpan PerFingerprint = TimeSpan.FromHours(6);

    public static AlertVerdict Decide(
        bool critical,
        bool escalated,
        bool ignored,
        bool hasPhone,
        DateTime nowUtc,
        DateTime? lastAlertUtc,
        int alertsToday,
        bool overflowSentToday,
        int localHour,
        int? quietFrom,
        int? quietTo)
    {
        // A non-critical error that has not escalated never alerts, whatever the other inputs are.
        if (!critical && !escalated) return new AlertVerdict(AlertDecision.None, "Kun rapport");
        if (ignored) return new AlertVerdict(AlertDecision.None, "Fejlen ignoreres");
        if (!hasPhone) return new AlertVerdict(AlertDecision.None, "Intet alarmnummer");
        // The per-fingerprint limit applies to critical errors too. For example, with a last alert
        // at 02:00 UTC, nothing is sent before 08:00 UTC. Exactly 6 h later is allowed, because
        // the comparison is strict.
        if (lastAlertUtc is { } last && nowUtc - last < PerFingerprint)
        {
            return new AlertVerdict(AlertDecision.None, "Allerede alarmeret inden for 6 timer");
        }
        // Quiet hours hold back only escalated, non-critical errors. Critical ones alert at any
        // hour.
        if (!critical && InQuietHours(localHour, quietFrom, quietTo))
        {
            return new AlertVerdict(AlertDecision.None, "Stille periode");
        }
        // Once the cap is reached, exactly one Overflow verdict is returned per day. The caller
        // must set overflowSentToday after sending it, or every later error yields another
        // Overflow.
        if (alertsToday >= DailyMax)
        {
            return overflowSentToday
                ? new AlertVerdict(AlertDecision.None, "Dagens maksimum er nået")
                : new AlertVerdict(AlertDecision.Overflow, "Dagens maksimum er nået");
        }
        return new AlertVerdict(AlertDecision.Send, critical ? "Kritisk fejl" : "Gentaget fejl");
    }

    /// <summary>A window may wrap past midnight. No window = off.</summary>
    public static bool InQuietHours(int hour, int? from, int? to)
    {
        // Equal from and to mean no window at all, not a full day, so 22 to 22 never silences
        // anything.
        if (from is null || to is null || from == to) return false;
        var f = from.Value;
        var t = to.Value;
        // With a window that wraps midnight, 22 to 6 covers hours 22, 23 and 0 through 5. Hour 6
        // is outside, since the end hour is exclusive.
        return f < t ? hour >= f && hour < t : hour >= f || hour < t;
    }
}

/// <summary>What the operator reads on the alarm SMS. GSM characters only, one page.</summary>
public static class OperatorAlertText
{
    public const string Suffix = ". Se admin > Fejlrapporter.";
    public const string Overflow = "WellaVex: flere fejl i dag end alarmgrænsen. Se admin > Fejlrapporter.";
    public const string Test = "WellaVex test-alarm: Alarm-SMS virker. Se admin > Fejlrapporter.";

    /// <summary>Builds the alert text and shortens the reason so it fits one SMS.</summary>
    public static string For(string component, string? device, string shortMessage)
    {
        // The device is added only when it is non-blank, so no stray space appears between the
        // label and the dash.
        var what = "WellaVex fejl: " + ErrorComponents.Label(component) + (string.IsNullOrWhiteSpace(device) ? "" : " " + device!.Trim()) + " - ";
        var reason = (shortMessage ?? "").Replace('\r', ' ').Replace('\n', ' ').Trim().TrimEnd('.');
        what = Gsm(what);
        reason = Gsm(reason);
        // The header is cut to 87 characters plus "... - ", which gives 93 characters and keeps
        // room for the reason.
        if (what.Length > 90) what = what[..87] + "... - ";
        // 160 is the length of one GSM-7 SMS. For example, a 30-character header and the
        // 27-character Suffix leave 103 units for the reason.
        var room = Pos.Domain.Sms.SmsText.Gsm7Single - what.Length - Suffix.Length;
        // Length is measured in SMS units rather than characters. Even after Gsm, a character
        // counted as more than one unit shortens the room faster.
        if (Pos.Domain.Sms.SmsText.Measure(reason).Units > room)
        {
            while (reason.Length > 0 && Pos.Domain.Sms.SmsText.Measure(reason).Units > room - 3) reason = reason[..^1];
            reason = reason.TrimEnd() + "...";
        }
        return what + reason + Suffix;
    }

    /// <summary>
    /// Keeps the alert one SMS: typographic punctuation becomes plain characters, and characters
    /// outside the basic GSM set (or in its extension table) are replaced.
    /// </summary>
    public static string Gsm(string s)
    {
        var b = new System.Text.StringBuilder(s.Length);
        foreach (var source in s)
        {
            var text = source switch
            {
                '–' or '—' or '−' => "-",
                '»' or '›' or '→' => ">",
                '«' or '‹' or '←' => "<",
                '“' or '”' or '„' => "\"",
                '`' or '´' or '‘' or '’' => "'",
                '…' => "...",
                '\t' => " ",
                _ => source.ToString(),
            };
            foreach (var c in text)
            {
                // Characters in the GSM extension table cost two units, so they are replaced as
                // well. Brackets and braces become parentheses, and anything else becomes '?'. The
                // mapping for a character is always exactly one output character.
                b.Append(Pos.Domain.Sms.SmsText.IsGsm7(c.ToString()) && "^{}\\[~]|€\f".IndexOf(c) < 0
                    ? c
                    : c is '[' or '{' ? '(' : c is ']' or '}' ? ')' : '?');
            }
        }
        return b.ToString();
    }
}
