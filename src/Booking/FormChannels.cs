/*
 * Channel codes a form can arrive through, with Label mapping each to Danish display text and
 * passing unknown codes through unchanged.
 */
namespace Pos.Domain.Booking;

public static class FormChannels
{
    public const string Till = "kasse";
    public const string Online = "online";
    public const string Backoffice = "backoffice";

    public static string Label(string c) => c switch
    {
        Till => "På kassen",
        Online => "Online (kundens link)",
        Backoffice => "Backoffice",
        _ => c,
    };
}
