/*
 * A company's shop with its number, contact details, SMS sender settings and order-status options.
 * It holds its registers and printers.
 */
using System;
using System.Collections.Generic;

namespace Pos.Domain.Entities;

public class Shop
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public int ShopNo { get; set; }
    public string Name { get; set; } = "";
    public string? Address { get; set; }
    public string? City { get; set; }
    public string? PostalCode { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Website { get; set; }
    public string? StatusSlug { get; set; }
    public bool ShowOrderStatus { get; set; }
    public string? SmsName { get; set; }
    public string? SmsPhone { get; set; }
    public bool IsActive { get; set; } = true;
    /// <summary>
    /// Both lists start empty rather than null, so callers can add to them or enumerate them
    /// directly.
    /// </summary>
    public List<Register> Registers { get; set; } = new();
    public List<Printer> Printers { get; set; } = new();
}
