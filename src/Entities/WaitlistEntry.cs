/*
 * A waitlist request in one shop for a customer or a named contact, covering a date range with
 * optional services, staff and time bounds. It tracks status and source, when and how often the
 * person was notified, the last start offered, and the appointment it was booked into.
 */
using System;
using System.Collections.Generic;

namespace Pos.Domain.Entities;

public class WaitlistEntry
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    public Guid? CustomerId { get; set; }
    public string Name { get; set; } = "";
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public List<Guid> ServiceItemIds { get; set; } = new();
    public Guid? StaffProfileId { get; set; }
    /// <summary>
    /// FromDate and ToDate are DateOnly, so the range carries no time of day.
    /// </summary>
    public DateOnly FromDate { get; set; }
    public DateOnly ToDate { get; set; }
    public int? EarliestMin { get; set; }
    public int? LatestMin { get; set; }
    public string? Note { get; set; }
    public WaitlistStatus Status { get; set; }
    public WaitlistSource Source { get; set; }
    public DateTime? LastNotifiedAt { get; set; }
    public int NotifyCount { get; set; }
    public DateTime? LastOfferedStart { get; set; }
    public Guid? BookedAppointmentId { get; set; }
    public DateTime? ClosedAt { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string CreatedBy { get; set; } = "";
    public string ConsentTextVersion { get; set; } = "";
}
