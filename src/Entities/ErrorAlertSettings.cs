using Pos.Domain.Entities;

namespace Pos.Domain.Entities;

/// <summary>
/// Who gets the text when a new problem happens, and whether they should be woken up.
///
/// One row, like PricingSettings. The texts go over the same Link.dk gateway the rest of
/// Draravo already uses, so the number here is just a setting and changing it costs nothing.
/// </summary>
public class ErrorAlertSettings
{
    /// <summary>
    /// Always 1, so there is exactly one settings row.
    /// </summary>
    public int Id { get; set; } = 1;

    /// <summary>False leaves this channel off while keeping OperatorAlerts.</summary>
    public bool Enabled { get; set; } = true;

    public string? Phone { get; set; }

    // --- quiet hours (local kiosk/terminal hours; Europe/Copenhagen via TimeSupport) -----------
    // When both are set, a report that arrives inside this window is STILL saved and visible in
    // Supportsager — it just stops raising the text message and flipping the backoffice into
    // alarm mode. Some shops don't want the message at 03:00 about a till that wasn't used
    // overnight.
    //
    // 23 -> 7 wraps midnight. This only ever decides whether an alert tells anyone.

    /// <summary>First hour of the quiet window (0-23), kiosk-local. Null = no quiet hours.</summary>
    public int? QuietFromHour { get; set; }

    /// <summary>Last hour of the quiet window (0-23), kiosk-local.</summary>
    public int? QuietToHour { get; set; }

    /// <summary>When true, a Critical SupportCase (receipt printer, terminal down, till broken)
    /// no longer pages anyone. Off by default.</summary>
    public bool SupportCaseAlertsOff { get; set; }

    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? UpdatedBy { get; set; }
}
