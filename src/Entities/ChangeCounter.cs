/*
 * Holds one long counter value in a row whose Id defaults to 1.
 */
namespace Pos.Domain.Entities;

public class ChangeCounter
{
    public int Id { get; set; } = 1;
    public long Value { get; set; }
}
