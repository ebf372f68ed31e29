using System.Security.Cryptography;
using System.Text;
using Pos.Domain.Ui;

namespace Pos.Domain.Booking;

/// <summary>
/// The private link token for managing an appointment. It has the same
/// shape as a guest order's public page token (<see cref="OrderStatusTokens"/>),
/// and only its hash is stored, so a database read does not leak it.
/// </summary>
public static class ManageTokens
{
    public static string Generate() => OrderStatusTokens.Generate();

    /// <summary>
    /// The token is normalised before hashing so equivalent spellings give the same stored hash.
    /// </summary>
    public static string Hash(string token) =>
        Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(OrderStatusTokens.Normalize(token))));

    /// <summary>Constant-time, and rejects anything that is not a valid token.</summary>
    public static bool Matches(string? storedHash, string? given)
    {
        // A record without a stored hash never matches, even an empty or valid token.
        if (string.IsNullOrEmpty(storedHash) || given is null) return false;
        var t = OrderStatusTokens.Normalize(given);
        if (!OrderStatusTokens.IsValid(t)) return false;
        // Both sides are Base64 text of equal length for a valid stored hash, which the fixed-time
        // comparison expects.
        return CryptographicOperations.FixedTimeEquals(
            Encoding.ASCII.GetBytes(storedHash), Encoding.ASCII.GetBytes(Hash(t)));
    }
}
