/*
 * Builds and parses per-printer layout keys of the form baseKey@printerId, where baseKey must be
 * one of BaseKeys.
 */
using System;
using System.Linq;

namespace Pos.Domain.Entities;

public static class PrinterLayoutKeys
{
    public static readonly string[] BaseKeys = { "tag.layout", "receipt.layout" };

    public static string For(string baseKey, Guid printerId) => $"{baseKey}@{printerId:D}";

    public static bool TryParse(string? key, out string baseKey, out Guid printerId)
    {
        baseKey = "";
        printerId = Guid.Empty;
        if (string.IsNullOrEmpty(key)) return false;

        var at = key.IndexOf('@');
        // Rejects a missing or leading '@', an unknown base key, or an id that fails to parse.
        // Splitting at the first '@' lets For output parse back.
        if (at <= 0 || !BaseKeys.Contains(key[..at]) || !Guid.TryParse(key[(at + 1)..], out printerId))
            return false;

        baseKey = key[..at];
        return true;
    }
}
