namespace Pos.Domain.Support;

/// <summary>Where a support case stands.</summary>
public enum SupportCaseStatus
{
}
