using System.Security.Cryptography;

namespace Pos.Domain.Ui;

/// <summary>The token of a guest order's public status page: base32 letters A–Z and digits 2–7.</summary>
public static class OrderStatusTokens
{
    public const int Length = 20;
    private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

    public static string Generate() => RandomNumberGenerator.GetString(Alphabet, Length);

    /// <summary>Trimmed, upper case, without spaces and dashes; null gives "".</summary>
    public static string Normalize(string? token) =>
        (token ?? "").Trim().ToUpperInvariant().Replace(" ", "").Replace("-", "");

    public static bool IsValid(string? token) =>
        token is { Length: Length } && token.All(Alphabet.Contains);
}
