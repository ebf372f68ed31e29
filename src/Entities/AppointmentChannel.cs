namespace Pos.Domain.Entities;

/// <summary>Where an appointment was booked.</summary>
public enum AppointmentChannel
{
}
