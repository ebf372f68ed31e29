namespace Pos.Domain.Sms;

/// <summary>Which no-reply line a company's SMS texts carry.</summary>
public enum SmsNoReplyMode
{
    Default,
    Own,
    Off,
}
