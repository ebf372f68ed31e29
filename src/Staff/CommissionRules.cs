using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pos.Domain.Staff;

/// <summary>
/// Commission rules, kept as a JSON company setting under the "staff." prefix.
/// Validate() refuses combinations the setting cannot hold.
/// </summary>
public sealed class CommissionRules
{
    /// <summary>
    /// Starts with BackofficeOnlyPrefix, so the setting is back-office only.
    /// </summary>
    public const string SettingKey = "staff.commission";

    /// <summary>
    /// Prefix for settings that are only visible in the back office.
    /// </summary>
    public const string BackofficeOnlyPrefix = "staff.";

    [JsonPropertyName("rules")]
    public List<CommissionRule> Rules { get; set; } = new();

    /// <summary>
    /// Case-insensitive reading accepts "EmpId" as well as "empId"; null ids are left out when
    /// writing.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    public string ToJson() => JsonSerializer.Serialize(this, Json);

    /// <summary>
    /// An unusable value reads as no rules at all.
    /// </summary>
    public static CommissionRules FromJsonOrEmpty(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new();
        // A literal "null" deserializes to null and falls back to empty rules, like malformed
        // JSON.
        try { return JsonSerializer.Deserialize<CommissionRules>(json, Json) ?? new(); }
        catch (JsonException) { return new(); }
    }

    /// <summary>
    /// Problems a write is refused over.
    /// </summary>
    public List<string> Validate()
    {
        // All problems are collected so the caller can show them together; an empty list means the
        // write may go ahead.
        var errors = new List<string>();
        foreach (var r in Rules)
        {
            // A rule has a person or a role, never both and never neither.
            if (string.IsNullOrWhiteSpace(r.EmpId) == (r.RoleId == null))
                errors.Add("En provisionsregel skal gælde én medarbejder eller én rolle");

            // A percentage outside 0-100 is refused.
            if (r.ServicePct < 0 || r.ServicePct > 100 || r.ProductPct < 0 || r.ProductPct > 100)
                errors.Add("Provision skal være mellem 0 og 100 %");
        }

        // Two rules for one person or one role cannot both apply.
        if (Rules.Where(r => !string.IsNullOrWhiteSpace(r.EmpId))
                 .GroupBy(r => r.EmpId!).Any(g => g.Count() > 1))
            errors.Add("En medarbejder kan kun have én provisionsregel");
        // Rules lacking both ids or holding both are already reported above; duplicates are
        // checked separately for each key.
        if (Rules.Where(r => r.RoleId != null).GroupBy(r => r.RoleId!.Value).Any(g => g.Count() > 1))
            errors.Add("En rolle kan kun have én provisionsregel");

        return errors;
    }

    /// <summary>
    /// The rule that pays this person. The person's own rule wins over the role's.
    /// </summary>
    public CommissionRule? For(string? empId, Guid? roleId)
    {
        // A blank empId never matches, so it cannot pick up a rule without a person.
        var rule = Rules.FirstOrDefault(r => !string.IsNullOrWhiteSpace(r.EmpId) && r.EmpId == empId);
        // The role is consulted only when the person has no rule of their own.
        if (rule == null && roleId is { } rid)
            rule = Rules.FirstOrDefault(r => r.RoleId is { } id && id == rid);
        return rule;
    }

    /// <summary>
    /// Commission on a line's services and products, each leg at its own percentage. 0 when
    /// there is no rule for the person.
    /// </summary>
    public static long Commission(CommissionRule? rule, long serviceExOre, long productExOre)
    {
        if (rule == null) return 0;
        // Decimal keeps the percentages exact; halves round away from zero, e.g. 1001 øre at 5% is
        // 50.05, giving 50, and 1010 at 5% is 50.5, giving 51.
        return (long)Math.Round(
            (decimal)serviceExOre * rule.ServicePct / 100m +
            (decimal)productExOre * rule.ProductPct / 100m,
            MidpointRounding.AwayFromZero);
    }
}

/// <summary>
/// Validate requires exactly one of EmpId and RoleId.
/// </summary>
public sealed class CommissionRule
{
    /// <summary>
    /// The person the rule pays, or null when it pays a role.
    /// </summary>
    [JsonPropertyName("empId")] public string? EmpId { get; set; }
    [JsonPropertyName("roleId")] public Guid? RoleId { get; set; }

    /// <summary>
    /// The percentages are per leg, 0-100: what the person earns of the line's services
    /// and of its products. A negative amount gives a negative commission.
    /// </summary>
    [JsonPropertyName("servicePct")] public decimal ServicePct { get; set; }
    [JsonPropertyName("productPct")] public decimal ProductPct { get; set; }
}
