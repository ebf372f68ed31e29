/*
 * Names the kinds of error a report can carry, groups the ones listed as critical, and gives each
 * kind a Danish display label. Kinds are plain strings compared exactly, so a kind written in a
 * different case or spelling is not recognised by Label and gets only the generic fallback.
 */
namespace Pos.Domain.Diagnostics;

public static class ErrorKinds
{
    public const string Crash = "crash";
    public const string Journal = "journal";
    public const string Signing = "signing";
    public const string SafT = "saft";
    public const string Chain = "chain";
    public const string SyncRejected = "sync-rejected";
    public const string OutboxStuck = "outbox-stuck";
    public const string Database = "database";
    public const string Disk = "disk";
    public const string PaymentUnknown = "payment-unknown";
    public const string Server500Spike = "server-500-spike";
    public const string ServerFatal = "server-fatal";
    public const string UiError = "ui-error";
    public const string Printer = "printer";
    public const string Network = "network";
    public const string Sms = "sms";
    public const string Validation = "validation";
    public const string ServerError = "server-error";
    public const string Error = "error";

    /// <summary>
    /// Holds twelve of the nineteen kinds. UiError, Printer, Network, Sms, Validation, ServerError
    /// and Error are left out.
    /// </summary>
    public static readonly string[] Critical =
        [Crash, Journal, Signing, SafT, Chain, SyncRejected, OutboxStuck, Database, Disk, PaymentUnknown, Server500Spike, ServerFatal];

    /// <summary>
    /// The match is exact and case-sensitive. Error and any unknown string both get the generic
    /// label "Fejl".
    /// </summary>
    public static string Label(string kind) => kind switch
    {
        Crash => "Nedbrud",
        Journal => "Journal",
        Signing => "Signering",
        SafT => "SAF-T-eksport",
        Chain => "Signaturkæde",
        SyncRejected => "Afvist af serveren",
        OutboxStuck => "Kø står fast",
        Database => "Database",
        Disk => "Disk",
        PaymentUnknown => "Betaling ukendt",
        Server500Spike => "Mange serverfejl",
        ServerFatal => "Server stoppet",
        UiError => "Skærmfejl",
        Printer => "Printer",
        Network => "Netværk",
        Sms => "SMS",
        Validation => "Validering",
        ServerError => "Serverfejl",
        _ => "Fejl",
    };
}
