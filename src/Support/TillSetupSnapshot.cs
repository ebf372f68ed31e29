using System;
using System.Collections.Generic;

namespace Pos.Domain.Support;

/// <summary>
/// The terminal/printer/scanner/app-version snapshot the clerk reviews and sends inside a support case.
/// ONE shape, used for BOTH directions: the server builds the default locally and ships it to the clerk's
/// phone; the clerk edits it there; the case header stores the final snapshot as JSON. "Setup Anlage" and
/// "App aktualisieren" are NOT separate cases — they are the same case with this snapshot filled in.
/// Enum-ish fields are plain strings with the same values the phone's controlled vocabularies send
/// (printer.kind = Kind.name(); terminal.kind = TerminalKind.wireName; drawerMode = auto|manual|off),
/// so the backend never needs the apps to change when a kind is added.
/// </summary>
public sealed class TillSetupSnapshot
{
    /// <summary>Snapshot format version; starts at 1.</summary>
    public const int CurrentFormat = 1;

    /// <summary>
    /// Defaults to CurrentFormat, so a snapshot built in this code is stamped 1 unless a reader
    /// overwrites it with the stored value.
    /// </summary>
    public int Format { get; set; } = CurrentFormat;
    /// <summary>Device clock (UTC) at the moment the snapshot was built — freshness, not server time.</summary>
    public DateTime BuiltAt { get; set; }

    // App
    public string? AppVersion { get; set; }
    public string? Platform { get; set; }
    public string? OsVersion { get; set; }
    public string? DeviceMaker { get; set; }
    public string? DeviceModel { get; set; }

    // Sync = "sendet" for the clerk: server, queue, last successful sync/error, last error log entry.
    public string? ServerUrl { get; set; }
    /// <summary>
    /// Zero is both the default and a real empty queue; the timestamps below help tell a stalled
    /// sync from an idle one.
    /// </summary>
    public int QueueLength { get; set; }
    public DateTime? LastSyncAt { get; set; }
    public DateTime? LastSyncErrorAt { get; set; }
    public DateTime? LastErrorLogAt { get; set; }

    // Settings
    public string? Language { get; set; }
    public string? ReceiptLanguage { get; set; }
    /// <summary>
    /// Lets support see that receipts came from a training session.
    /// </summary>
    public bool TrainingMode { get; set; }

    /// <summary>Free bytes on the device's data volume. Null = the platform did not report it.</summary>
    public long? DiskFreeBytes { get; set; }

    /// <summary>
    /// Initialised to an empty list so a snapshot with no printers never holds a null list.
    /// </summary>
    public List<TillSetupPrinter> Printers { get; set; } = new();
    /// <summary>
    /// Always created, with Kind defaulting to "none", so an unset terminal reads as absent rather
    /// than null.
    /// </summary>
    public TillSetupTerminal Terminal { get; set; } = new();
    /// <summary>auto | manual | off — how this till's printer cash drawer opens.</summary>
    public string? DrawerMode { get; set; }
    /// <summary>
    /// Created by default like Terminal; only Kiosk may be null, marking a non-kiosk platform.
    /// </summary>
    public TillSetupScanner Scanner { get; set; } = new();
    public TillSetupKiosk? Kiosk { get; set; }
}

/// <summary>One receipt-printer endpoint, profile paper included.</summary>
public sealed class TillSetupPrinter
{
    public string? Name { get; set; }
    public string? Model { get; set; }
    public string? Kind { get; set; }
    public string? Connection { get; set; }
    /// <summary>TCP "host:port", serial "path:baud", sunmi "drawer:&lt;mode&gt;"; null for usb/spp/system.</summary>
    public string? Address { get; set; }
    /// <summary>
    /// Zero is the default when a profile gives no paper width.
    /// </summary>
    public int PaperWidthMm { get; set; }
    public string? Roles { get; set; }
    public bool Active { get; set; }
    public bool Shared { get; set; }
}

/// <summary>The terminal/kartendienst setup. Never contains customer card data.</summary>
public sealed class TillSetupTerminal
{
    /// <summary>
    /// Holds the phone's wire name as a plain string; "none" means no terminal was chosen.
    /// </summary>
    public string Kind { get; set; } = "none";
    public string? Name { get; set; }
    public bool Configured { get; set; }
    public string? Status { get; set; }
    public DateTime? StatusAt { get; set; }
    public string? Link { get; set; }
}

/// <summary>The matching scanner options, plus the camera device identity.</summary>
public sealed class TillSetupScanner
{
    /// <summary>
    /// The defaults of zero are also ordinary values, so they cannot show whether the till set
    /// these options.
    /// </summary>
    public int MinLength { get; set; }
    public int ScanGapMs { get; set; }
    public bool HasPrefix { get; set; }
    public bool HasSuffix { get; set; }
    /// <summary>Camera lens/model as reported by ML Kit (Android phone camera).</summary>
    public string? Camera { get; set; }
    /// <summary>Sunmi T2: is the device's NFC stack present at all.</summary>
    public bool? NfcSupported { get; set; }
    /// <summary>Sunmi T2: is the system NFC service switched on.</summary>
    public bool? NfcSystemOn { get; set; }
    /// <summary>Sunmi T2: is the reader actually enabled (system service AND the app setting)?</summary>
    public bool? NfcEnabled { get; set; }
    /// <summary>Sunmi T2: is the back-of-device scanning head attached at all.</summary>
    public bool? SunmiScanHead { get; set; }
}

/// <summary>Kiosk behaviour flags, only present on kiosk platforms.</summary>
public sealed class TillSetupKiosk
{
    /// <summary>
    /// These flags only mean something when Kiosk is present; a null Kiosk is not the same as all
    /// three false.
    /// </summary>
    public bool FullScreen { get; set; }
    public bool LockApp { get; set; }
    public bool StartOnBoot { get; set; }
}
