/*
 * Represents a chain verification outcome; Success is one shared instance, and Fail records the
 * reason.
 */
namespace Pos.Domain.Signing;

/// <summary>Resultat af en kædeverifikation.</summary>
public sealed record ChainVerification(bool Ok, string? Reason)
{
    public static readonly ChainVerification Success = new(true, null);
    public static ChainVerification Fail(string reason) => new(false, reason);
}
