namespace Pos.Domain.Booking;

/// The rules of "real" booking accounts: what counts as a login, when an account is
/// locked, how long a verification code lives, and which passwords are too weak to
/// keep. Pure functions, so the store, the tests and the customer pages can not drift
/// apart.
///
/// NIST 800-63B: long passwords beat clever ones, so requirements are "no other rules".
/// What REPLACES complexity rules is refusing the passwords everyone already knows —
/// which is what the deny list is for.
public static class BookingAccountRules
{
    /// <summary>
    /// These strings are stored and compared as kinds; changing them orphans existing values.
    /// </summary>
    public const string Phone = "phone", Email = "email",
                        Signup = "signup", Reset = "reset";

    /// The version of the terms the customer has read and agreed to.
    public const string TermsVersion = "konto-1";

    /// A verification code is good for this long. A stolen-then-sent code is therefore
    /// only good while its inbox is unattended AND within ten minutes.
    public static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Checked against the raw string's Length, i.e. UTF-16 code units.
    /// </summary>
    public const int MinPasswordLength = 10;
    public const int MaxPasswordLength = 128;

    /// "Remember me" is this long. Not forever.
    public static readonly TimeSpan RememberMe = TimeSpan.FromDays(90);

    /// Signed in only while the window is open.
    public static readonly TimeSpan SessionOnly = TimeSpan.FromHours(12);

    /// The token is reissued this often on first use, so a stolen one stops working.
    public static readonly TimeSpan RotateAfter = TimeSpan.FromDays(1);

    /// Signed-up but never verified: cleared away after this, so a typo'd phone number
    /// doesn't hold a login forever.
    public static readonly TimeSpan UnverifiedLifetime = TimeSpan.FromDays(1);

    public const int CodeDigits = 6;
    /// Five tries at one code, then it is dead and a new one has to be asked for.
    public const int MaxCodeAttempts = 5;
    /// Wrong passwords in a row before an account is locked.
    public const int LockoutThreshold = 5;
    /// How long that lock lasts — doubling with every five failures past the threshold, so a
    /// hammered account stays locked far longer than an honest one made one mistake.
    public static readonly TimeSpan LockoutTime = TimeSpan.FromMinutes(15);

    /// Normalise what the customer typed into (one account per kind: "phone"/"email")
    /// and that canonical login. Returns null when it is neither a phone number NOR an
    /// e-mail address.
    public static (string Kind, string Login)? NormalizeLogin(string? input)
    {
        var raw = (input ?? "").Trim();
        // Over 200 characters is refused outright, before any parsing.
        if (raw.Length is 0 or > 200) return null;

        if (raw.Contains('@'))
        {
            // One '@', somebody before it and a dotted domain after it — NOT a real verifier,
            // just enough that the name can't be a sentence. Case-insensitive.
            var email = raw.ToLowerInvariant();
            var at = email.IndexOf('@');
            if (at < 1 || at != email.LastIndexOf('@') || at == email.Length - 1
                || !email[(at + 1)..].Contains('.') || email.Any(char.IsWhiteSpace))
                return null;
            return (Email, email);
        }

        // No '@' means it must be a phone number — and only a practically callable one, so we
        // never book with a line we will never reach.
        if (!OnlineBookingRules.IsValidMobile(raw)) return null;
        return (Phone, OnlineBookingRules.NormalizePhone(raw));
    }

    /// What another device sees instead of the login itself: the first letter and the domain
    /// of an e-mail address, the last two digits of a phone number.
    public static string Masked(string kind, string login)
    {
        if (kind == Email)
        {
            var at = login.IndexOf('@');
            return at > 1 ? login[0] + "***" + login[at..] : "***" + login[Math.Max(0, at)..];
        }
        // Logins of four characters or fewer are shown unmasked.
        return login.Length <= 4 ? login : new string('*', login.Length - 2) + login[^2..];
    }

    /// The reason a password won't do, or null when it will. NIST-shaped: length
    /// (to 128, not 20 — a passphrase IS long), nothing about symbols or case, because
    /// those rules are what people answer with "Password1!" — and IT IS ON THE LIST.
    public static string? PasswordProblem(string password, string? login, string? name,
                                          IReadOnlySet<string> common)
    {
        var p = password ?? "";
        if (p.Length < MinPasswordLength) return $"Adgangskoden skal være på mindst {MinPasswordLength} tegn.";
        if (p.Length > MaxPasswordLength) return $"Adgangskoden må højst være {MaxPasswordLength} tegn.";

        var lower = p.ToLowerInvariant();
        // Letters-only is checked too, so "password123!" matches a list entry "password". The list
        // is expected to hold lowercase entries.
        if (common.Contains(lower) || common.Contains(new string(lower.Where(char.IsLetter).ToArray())))
            return "Adgangskoden er for almindelig (den står på listen over kendte, lækkede adgangskoder). Vælg en anden.";
        // Two or fewer distinct characters in all, e.g. "ababababab".
        if (lower.Distinct().Count() <= 2) return "Adgangskoden er for nem. Brug fx tre-fire tilfældige ord.";
        if (IsRun(lower)) return "Adgangskoden er for nem (en række tegn som 1234567890 eller abcdefghij).";

        // A password that contains your login (the part before '@', or the last eight digits
        // of a phone number) is refused.
        var digits = new string(p.Where(char.IsAsciiDigit).ToArray());
        if (!string.IsNullOrEmpty(login))
        {
            var l = login.ToLowerInvariant();
            var local = l.Contains('@') ? l[..l.IndexOf('@')] : l; // the bit a person picked; the domain is everyone's
            // The phone check only runs when the login is all digits, so a normalised number with
            // a leading "+" is never compared.
            if (local.Length >= 4 && lower.Contains(local)
                || l.All(char.IsAsciiDigit) && l.Length >= 8 && digits.Contains(l[^8..]))
                return "Adgangskoden må ikke indeholde dit mobilnummer eller din e-mail.";
        }
        // A password BUILT ON your name is the same as having none. (Name parts shorter than
        // four letters are ignored.)
        foreach (var part in (name ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries))
            if (part.Length >= 4 && lower.Contains(part) && lower.Length - part.Length < 6)
                return "Adgangskoden må ikke bare være dit navn.";
        return null;
    }

    /// "123456" or "654321": every character steps by one the same way. Repeats
    /// are already refused by the distinct-characters rule; a straight RUN is not, and is exactly
    /// what "enough" characters looks like to somebody counting.
    static bool IsRun(string s)
    {
        if (s.Length < 4) return false;
        bool up = true, down = true;
        for (int i = 1; i < s.Length; i++)
        {
            int step = s[i] - s[i - 1];
            // 9 to 0 counts as a step up, so "7890123456" is a run; a plain ASCII step means
            // "xyz{" also counts.
            if (step != 1 && !(s[i - 1] == '9' && s[i] == '0')) up = false;
            if (step != -1 && !(s[i - 1] == '0' && s[i] == '9')) down = false;
        }
        return up || down;
    }

    /// How long an account is locked having failed this many times in a row. Nothing
    /// up to the threshold (a fumbled phone number is not an attack), then 15 minutes,
    /// doubling every five failures, capped at a day.
    public static TimeSpan? LockFor(int failures)
    {
        if (failures < LockoutThreshold) return null;
        // Failures 5–9 give 15 min, 10–14 give 30, 15–19 give 60; steps stop at 10, so the shift
        // can never overflow.
        int steps = Math.Min(10, (failures - LockoutThreshold) / 5);
        var t = TimeSpan.FromTicks(LockoutTime.Ticks << steps);
        // 15 min × 2^7 is 32 h already, so from 40 failures on the day cap is what applies.
        return t > TimeSpan.FromDays(1) ? TimeSpan.FromDays(1) : t;
    }
}
