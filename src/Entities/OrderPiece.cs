/*
 * One physical piece of an order, numbered PieceNo of TotalPieces and optionally tied to an order
 * line. It carries tag text, a rack location and a barcode.
 */
using System;

namespace Pos.Domain.Entities;

public class OrderPiece
{
    public Guid Id { get; set; }
    public Guid OrderId { get; set; }
    public Guid? OrderLineId { get; set; }
    public int PieceNo { get; set; }
    public int TotalPieces { get; set; }
    public string? Description { get; set; }
    public string? TagText { get; set; }
    public string? RackLocation { get; set; }
    public string Barcode { get; set; } = "";
}
