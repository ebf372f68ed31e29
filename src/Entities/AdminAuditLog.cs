/*
 * Records one admin action. At defaults to the UTC creation time, and Success defaults to true
 * unless set.
 */
using System;

namespace Pos.Domain.Entities;

public class AdminAuditLog
{
    public Guid Id { get; set; }
    public DateTime At { get; set; } = DateTime.UtcNow;
    public string UserEmail { get; set; } = "";
    public string Action { get; set; } = "";
    public string? Target { get; set; }
    public string? Details { get; set; }
    public bool Success { get; set; } = true;
}
