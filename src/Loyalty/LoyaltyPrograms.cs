using System.Text.Json;

namespace Pos.Domain.Loyalty;

/// <summary>
/// Loyalitets-programmer gemmes som ÉT JSON-array i den eksisterende settings-tabel —
/// samme tabel som rabat-kampagnerne. Denne fil er ren form: læsning, skrivning og
/// tjek af, at der ikke gemmes noget, der er umuligt.
/// </summary>
public static class LoyaltyPrograms
{
    /// <summary>Ét settings-ark for alle programmer (jf. discount.campaigns).</summary>
    public const string SettingKey = "loyalty.programs";

    /// <summary>Kassens discount-kind for et brugt program.</summary>
    public const string DiscountKind = "loyalty";

    /// <summary>Max antal programmer pr. tenant (et rimeligt loft).</summary>
    public const int MaxPrograms = 20;

    /// <summary>Grænser for, hvor mange stempler (point) der må kræves pr. belønning.</summary>
    public const int MaxStampThreshold = 1000;
    public const int MaxPointThreshold = 1_000_000;

    /// <summary>Versionen af loyalitetsvilkårene.</summary>
    public const string TermsVersion = "loyalitet-1";

    private static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };

    /// <summary>Programmerne serialiseret til det, der gemmes i settings-arket.</summary>
    public static string ToJson(IEnumerable<LoyaltyProgram> programs)
        => JsonSerializer.Serialize(programs.ToList(), Json);

    /// <summary>Programmerne fra et settings-ark (null/ugyldigt JSON = tom liste; manglende felter får standardværdier).</summary>
    public static List<LoyaltyProgram> FromJsonOrEmpty(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return [];
        try
        {
            // A JSON literal null deserializes to null and is read as an empty list.
            var list = JsonSerializer.Deserialize<List<LoyaltyProgram>>(json!, Json) ?? [];
            list.RemoveAll(p => p is null);
            foreach (var p in list)
            {
                p.GroupIds ??= [];
                p.ItemIds ??= [];
                p.ExcludedGroupIds ??= [];
                p.ShopIds ??= [];
                p.Name ??= "";
                // Unknown or missing counter and reward values fall back to "visits" and
                // "freeItem", so a stored program always has a kind the code handles.
                if (!LoyaltyProgram.Counters.Contains(p.Counter)) p.Counter = LoyaltyProgram.CountVisits;
                if (!LoyaltyProgram.Rewards.Contains(p.Reward)) p.Reward = LoyaltyProgram.RewardFreeItem;
            }
            // Entries with an empty Id are dropped rather than repaired, so a program missing its
            // id vanishes on read and is gone after the next save.
            return list.Where(p => p.Id != Guid.Empty).ToList();
        }
        catch (JsonException)
        {
            return [];
        }
    }

    /// <summary>Kan koden læse denne liste nu (tom/null = ja; ugyldigt JSON = nej)?</summary>
    public static bool IsValidJson(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return true;
        try
        {
            // This only checks that the JSON parses; the defaults and the empty-Id filter used on
            // read are not applied here.
            JsonSerializer.Deserialize<List<LoyaltyProgram>>(json!, Json);
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>Sammenhængs-tjekket; tom liste = programmerne er gemme-bare.</summary>
    public static List<string> Validate(IReadOnlyList<LoyaltyProgram> programs)
    {
        var errs = new List<string>();
        if (programs.Count > MaxPrograms) errs.Add($"Højst {MaxPrograms} loyalitetsprogrammer.");

        foreach (var p in programs)
        {
            // The trimmed name labels each message, with a placeholder when it is blank.
            var name = string.IsNullOrWhiteSpace(p.Name) ? "(uden navn)" : p.Name.Trim();
            if (string.IsNullOrWhiteSpace(p.Name))
                errs.Add("Et program mangler et navn.");
            else if (p.Name.Trim().Length > 40)
                errs.Add($"{name}: navnet må højst være 40 tegn.");

            if (!LoyaltyProgram.Counters.Contains(p.Counter))
                errs.Add($"{name}: ukendt optælling.");
            if (!LoyaltyProgram.Rewards.Contains(p.Reward))
                errs.Add($"{name}: ukendt belønning.");

            // Point programs may require up to 1,000,000 per reward, stamp programs only 1000.
            var max = p.IsPoints ? MaxPointThreshold : MaxStampThreshold;
            if (p.Threshold < 1 || p.Threshold > max)
                errs.Add($"{name}: antal {(p.IsPoints ? "point" : "stempler")} pr. belønning skal være mellem 1 og {max}.");

            // An "items" counter with no groups and no items could never award a stamp.
            if (p.Counter == LoyaltyProgram.CountItems && p.GroupIds.Count == 0 && p.ItemIds.Count == 0)
                errs.Add($"{name}: vælg de grupper eller varer, der giver stempler.");
            if (p.Counter == LoyaltyProgram.CountAmount)
            {
                if (p.PointsPerKrone <= 0 || p.PointsPerKrone > 100)
                    errs.Add($"{name}: point pr. krone skal være mellem 0,01 og 100.");
            }
            if (p.MinSpend < 0) errs.Add($"{name}: mindstebeløbet kan ikke være negativt.");

            if (p.Reward == LoyaltyProgram.RewardAmountOff)
            {
                // The upper bound of 100,000 also triggers this message, although the message
                // names only the lower bound.
                if (p.RewardAmount <= 0 || p.RewardAmount > 100_000)
                    errs.Add($"{name}: rabatbeløbet skal være over 0 kr.");
            }
            if (p.Reward == LoyaltyProgram.RewardPercentOff)
            {
                if (p.RewardPercent <= 0 || p.RewardPercent > 100)
                    errs.Add($"{name}: rabatten skal være mellem 1 og 100 %.");
            }
            // A null ExpiryMonths means the reward never expires; only a set value is
            // range-checked.
            if (p.ExpiryMonths is { } e && (e < 1 || e > 120))
                errs.Add($"{name}: udløb skal være mellem 1 og 120 måneder (eller tomt = udløber ikke).");
            // An equal From and To is rejected as well, so the window must span some time.
            if (p.ValidFrom is { } vf && p.ValidTo is { } vt && vt <= vf)
                errs.Add($"{name}: Til skal være efter Fra.");
        }

        // Names are compared trimmed and case-insensitively under the current culture, so "Kaffe"
        // and "kaffe " count as duplicates. Unnamed programs are left out because they already
        // have their own error.
        foreach (var g in programs.Where(p => !string.IsNullOrWhiteSpace(p.Name))
                                  .GroupBy(p => p.Name.Trim(), StringComparer.CurrentCultureIgnoreCase)
                                  .Where(g => g.Count() > 1))
            errs.Add($"Navnet {g.Key} bruges af flere programmer.");

        return errs;
    }
}
