namespace Pos.Domain.Booking;

/// <summary>Which occurrences of a recurring series an edit reaches.</summary>
public enum SeriesScope
{
    This,
    ThisAndFuture,
    All,
}
