namespace Pos.Domain.Entities;

/// <summary>A specialist level — a company-owned list of who knows what and
/// what a service costs by skill: junior, senior, master, and whatever the merchant calls
/// it. Catalog data, like ResourceType: entered in the back office, only the owning
/// company's registers get it; registers read it and never push it.</summary>
public class StaffLevel : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string Name { get; set; } = "";
    public int SortOrder { get; set; }
}

/// <summary>A service's price by specialist level — the relational model:
/// no per-column caps, every level <c>Services</c> has is one row here. A level with no
/// row for the service simply cannot provide it. Auxiliary row: bookkeeping, never
/// pushed, the same shape as <c>ServiceSegment</c>.</summary>
public class ServiceLevelPrice
{
    public Guid Id { get; set; }
    public Guid ItemId { get; set; }
    public Guid StaffLevelId { get; set; }
    /// <summary>What this level is charged for the service, øre. Null: only the base price.</summary>
    public long? PriceOre { get; set; }
    /// <summary>Percentage of the service's segment durations — a specialist
    /// level paints faster. 50-150; the base length when 100.</summary>
    public int DurationPct { get; set; } = 100;
}

/// <summary>The scheduling extension of a clerk — present only where the
/// employee is a staff member. Rows exist from creation; the
/// flag decides, not the row's presence, so clearing it is a no-op that never erases the
/// schedule. All fields are catalog data: pushed, version-checked, pulled.</summary>
public class StaffProfile : SyncEntity
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ClerkId { get; set; }
    public string PublicName { get; set; } = "";
    /// <summary>"#RRGGBB" — the only JSON encoding picker colour has.</summary>
    public string ColorHex { get; set; } = "#4F7CAC";
    public bool BookableOnline { get; set; } = true;
    /// <summary>Specialist level — pricing only.</summary>
    public Guid? StaffLevelId { get; set; }
    public bool IsActive { get; set; } = true;
    public int SortOrder { get; set; }
    /// <summary>"Flexible staff": the shops this specialist works at.</summary>
    public List<Guid> ShopIds { get; set; } = new();
}

/// <summary>Which services a specialist offers, with the price override. Auxiliary row — not a SyncEntity: the parent's changeSeq ratchets on its behalf.
/// <c>PriceOverrideOre</c> null means the catalog item's own price.</summary>
public class StaffSkill
{
    public Guid Id { get; set; }
    public Guid StaffProfileId { get; set; }
    public Guid ItemId { get; set; }
    /// <summary>
    /// Null falls back to the catalog item's price; zero is a real override meaning free.
    /// </summary>
    public long? PriceOverrideOre { get; set; }
    /// <summary>The specialist's percentage on top of the service's specialist-level
    /// duration. Null = the level's value.</summary>
    public int? DurationPct { get; set; }
}

/// <summary>One weekly-template line: "mon 09:00-13:00". Auxiliary row;
/// the validity dates are deliberately unused.</summary>
public class WorkingHours
{
    public Guid Id { get; set; }
    public Guid StaffProfileId { get; set; }
    public Guid ShopId { get; set; }
    /// <summary>1 = Monday … 7 = Sunday (ISO8601 DateOnly.DayOfWeek).</summary>
    public int Weekday { get; set; }
    /// <summary>
    /// StartMin and EndMin are offsets within the weekday, with EndMin after StartMin for a valid
    /// line.
    /// </summary>
    public int StartMin { get; set; }
    public int EndMin { get; set; }
    /// <summary>
    /// Stored but not consulted, so setting them does not restrict the template.
    /// </summary>
    public DateOnly? ValidFrom { get; set; }
    public DateOnly? ValidTo { get; set; }
}

/// <summary>Vacation/closure/sick block. Dual-written like appointments: register UX then web UX.</summary>
public class StaffAbsence
{
    public Guid Id { get; set; }
    public Guid StaffProfileId { get; set; }
    /// <summary>
    /// StartsAt to EndsAt blocks the staff member regardless of working hours.
    /// </summary>
    public DateTime StartsAt { get; set; }
    public DateTime EndsAt { get; set; }
    public AbsenceKind Kind { get; set; }
    public string? Note { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

/// <summary>A kind of resource a business has — table, mixing bowl, cupping, planner, drying rack — entered by the merchant. The supply side of segments routed through non-clerk capacity.</summary>
public class ResourceType
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string Name { get; set; } = "";
    public int SortOrder { get; set; }
    public bool IsDeleted { get; set; }
}

/// <summary>A bookable object running in parallel — owned by a shop, changes arrive pinned to a shop.</summary>
public class Resource
{
    public Guid Id { get; set; }
    public Guid ShopId { get; set; }
    public Guid ResourceTypeId { get; set; }
    public string Name { get; set; } = "";
    public int SortOrder { get; set; }
    /// <summary>
    /// Inactive resources remain for history but take no new bookings.
    /// </summary>
    public bool Active { get; set; } = true;

    /// How many appointments the object runs at once: 1 the table, k the k-seater — the bounded-n umbrella,
    /// concurrent already-paid appointments counted against it. Register-admin owned, so required at the push
    /// boundary. The default exists for entity hygiene.
    public int SeatCapacity { get; set; } = 1;
}

/// <summary>Aggregate root of a booking: one row per person who
/// turns up, holding the original data — composition changes rebook instead.</summary>
public class Appointment
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid ShopId { get; set; }
    /// <summary>Null for Walk-in lines — over-the-counter work mirrored into the model.</summary>
    public Guid? CustomerId { get; set; }
    /// <summary>
    /// New appointments start Booked; CancelledAt, NoShowAt and CompletedAt mark the later states.
    /// </summary>
    public Pos.Domain.Booking.AppointmentStatus Status { get; set; } = Pos.Domain.Booking.AppointmentStatus.Booked;
    public AppointmentChannel Channel { get; set; }
    /// <summary>The whole order's span — ratchets to its segments' union, buffers excluded.</summary>
    public DateTime StartsAt { get; set; }
    public DateTime EndsAt { get; set; }
    /// <summary>Hashed manage link. Struck at cancellation and fresh at rebooking.</summary>
    public string? ManageTokenHash { get; set; }
    /// <summary>The terms the customer typed at booking — kept on the person.</summary>
    public string? TermsDocumentVersion { get; set; }
    /// <summary>The prepaid conditions as offered at booking: decided once,
    /// then held, so cancelling later plays the cancellation's own terms back.</summary>
    public string? PolicySnapshotJson { get; set; }
    public string? CustomerNote { get; set; }
    public string? InternalNote { get; set; }
    /// <summary>Back-link to the original booking on a rebooking, kept over time.</summary>
    public Guid? RebookedFromId { get; set; }
    /// <summary>Optjenings-ordre-account: who booked, on the company's
    /// own dime. Null for a guest line. Group appointments books per customer,
    /// so this sits beside CustomerId rather than replacing it.</summary>
    public Guid? BookingAccountId { get; set; }
    /// <summary>One value per submission of a repeating order, linking its backing rows —
    /// cancel-all-in-series. Null for a one-off booking.</summary>
    public Guid? RecurrenceGroup { get; set; }
    public DateTime? CheckedInAt { get; set; }
    public DateTime? CompletedAt { get; set; }
    /// <summary>
    /// Exactly one of CompletedTransactionId and CompletedTransId is expected to identify the
    /// settling sale, depending on which leg settled it.
    /// </summary>
    public Guid? CompletedTransactionId { get; set; }
    /// <summary>The settlement's string TransId (for legacy register_id+trans_id bridges) — set
    /// by the hybrid settle endpoint that wrote a CashTransaction on the web leg.
    /// Null on the TX leg, where <see cref="CompletedTransactionId"/> is the source of truth.</summary>
    public string? CompletedTransId { get; set; }
    public DateTime? CancelledAt { get; set; }
    public string? CancelReason { get; set; }
    public CancelledBy? CancelledBy { get; set; }
    public DateTime? NoShowAt { get; set; }
    public DateTime? ConfirmationSentAt { get; set; }
    public DateTime? ReminderSentAt { get; set; }
    public string CreatedBy { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>Counts real edits only — link stamping steers around it, as on Customer.</summary>
    public int Revision { get; set; }
    /// <summary>
    /// ChangeSeq also covers child rows that have no sequence of their own.
    /// </summary>
    public long ChangeSeq { get; set; }

    public List<AppointmentService> Services { get; set; } = new();
}

/// <summary>One service inside a booking, with its staff member and any add-on
/// <see cref="Options"/> booked with it.</summary>
public class AppointmentService
{
    public Guid Id { get; set; }
    public Guid AppointmentId { get; set; }
    public int Seq { get; set; }
    public Guid ItemId { get; set; }
    public Guid StaffProfileId { get; set; }
    /// <summary>The main service's price; each option carries its own.</summary>
    public long PriceOre { get; set; }
    /// <summary>The service's name, read from the catalog at booking time — nothing
    /// magazine-sized pulls on the public page; the data rides along with the line.</summary>
    public string ItemName { get; set; } = "";
    /// <summary>VAT rate, read from the catalog at booking time, same reason. The number is what is kept.</summary>
    public int VatRate { get; set; } = 25;
    public DateTime StartsAt { get; set; }
    public DateTime EndsAt { get; set; }

    /// <summary>Add-on services booked with this one: empty for a service alone,
    /// ordered for the bill.</summary>
    public List<AppointmentOption> Options { get; set; } = new();

    /// <summary>The name for the whole booking: the service's,
    /// extended with its options', as a multi-service line reads.</summary>
    public string Label => AppointmentOption.Label(ItemName, Options);
}

/// <summary>An add-on service booked on the same line as a main service, stored with
/// the line as JSON.</summary>
public sealed class AppointmentOption
{
    private static readonly System.Text.Json.JsonSerializerOptions Json =
        new() { PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase };

    public Guid ItemId { get; set; }
    public string ItemName { get; set; } = "";
    public int VatRate { get; set; } = 25;
    public long PriceOre { get; set; }

    /// <summary>The option's own length in minutes.</summary>
    public int DurationMin { get; set; }

    /// <summary>The option's own busy-window slices.</summary>
    public List<Pos.Domain.Booking.SegmentSpec> Segments { get; set; } = new();

    /// <summary>The service's name followed by the named options, joined with " + ".</summary>
    public static string Label(string service, IEnumerable<AppointmentOption>? options)
    {
        // A null option list counts as empty, and blank option names are skipped. Example: "Klip"
        // with options "Farve" and "" gives "Klip + Farve".
        var names = (options ?? Enumerable.Empty<AppointmentOption>())
            .Select(o => o.ItemName)
            .Where(n => !string.IsNullOrWhiteSpace(n))
            .ToList();
        return names.Count == 0 ? service : service + " + " + string.Join(" + ", names);
    }

    /// <summary>
    /// A null list is written as "[]", so stored text is never "null".
    /// </summary>
    public static string Write(List<AppointmentOption>? list) =>
        System.Text.Json.JsonSerializer.Serialize(list ?? new List<AppointmentOption>(), Json);

    /// <summary>Reads a stored list; empty or malformed JSON gives an empty list.</summary>
    public static List<AppointmentOption> Read(string? json)
    {
        // Null or whitespace-only text reads as an empty list without calling the deserializer.
        if (string.IsNullOrWhiteSpace(json)) return new List<AppointmentOption>();
        try
        {
            // Stored JSON "null" deserializes to null and is turned into an empty list here.
            return System.Text.Json.JsonSerializer.Deserialize<List<AppointmentOption>>(json, Json)
                ?? new List<AppointmentOption>();
        }
        catch (System.Text.Json.JsonException)
        {
            // Only JSON syntax and shape errors are swallowed; other exceptions still propagate.
            return new List<AppointmentOption>();
        }
    }
}

/// <summary>What a resource, or a person, is occupied with.
/// FK-anchored to the line for attribution only; deletion of the person cascade-cancels
/// their lines so allocations always have a live target. One row per segment.</summary>
public class Allocation
{
    public Guid Id { get; set; }
    /// <summary>"work" (staff working hours) | "time" (working time)
    /// | "buffer".</summary>
    public string Kind { get; set; } = "";
    public Guid ShopId { get; set; }
    /// <summary>Exactly one of (<see cref="StaffProfileId"/>, <see cref="ResourceId"/>) is set.</summary>
    public Guid? StaffProfileId { get; set; }
    public Guid? ResourceId { get; set; }
    public DateTime StartsAt { get; set; }
    public DateTime EndsAt { get; set; }
    public Guid AppointmentId { get; set; }
    public Guid? AppointmentServiceId { get; set; }
    /// <summary>Cascade-cancel marker on customer/resource deletion, since a swept allocation leaves no other trace.</summary>
    public bool Active { get; set; } = true;
}

/// <summary>An append-only audit entry for an appointment.</summary>
public class AppointmentLog
{
    public Guid Id { get; set; }
    public Guid AppointmentId { get; set; }
    public DateTime At { get; set; } = DateTime.UtcNow;
    /// <summary>Who's at the action — kept verbatim across differing vocabularies.</summary>
    public string Actor { get; set; } = "";
    public string Action { get; set; } = "";
    public string? Details { get; set; }
}

/// <summary>One person's standing on one purpose: the history of the
/// questions, never a flag updated in place — "that on the 10th of March I granted this"
/// is the difference between a record and a promise.</summary>
public class CustomerConsent
{
    public Guid Id { get; set; }
    public Guid CustomerId { get; set; }
    public ConsentPurpose Purpose { get; set; }
    /// <summary>
    /// Each answer is a new row; the current standing is the latest At for the customer and
    /// purpose.
    /// </summary>
    public bool Granted { get; set; }
    /// <summary>The wording the person was shown, stored with the answer (TextVersion).</summary>
    public string TextVersion { get; set; } = "";
    public ConsentSource Source { get; set; }
    public DateTime At { get; set; } = DateTime.UtcNow;
}

/// <summary>A booking account: one person, identified by login
/// (phone or e-mail, <see cref="LoginKind"/>) and a password, kept on the company
/// rather than on a shop — one login books anywhere in the company. An order on one of these is booked by the account, on the
/// company's dime, not by the customer. Self-service only: staff never create one, nor do they leave the
/// cash register to book.
///
/// <see cref="CustomerId"/> is the customer the login stands for, attached when they make
/// their first booking (the mapping rule) — null until then, and kept when
/// that booking is cancelled, quite simply they have been there once.
/// The <see cref="PasswordHash"/> is the Identity format; the password itself is kept against
/// no table of dry rot, no leak, no recognisable password.</summary>
public class BookingAccount
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    /// <summary>What is typed: a Normalized phone or e-mail. Unique within the company.</summary>
    public string Login { get; set; } = "";
    /// <summary>LoginKind.Phone | LoginKind.Email.</summary>
    public string LoginKind { get; set; } = "phone";
    public string Name { get; set; } = "";

    /// <summary>BookingPasswordHasher's serialized hash — never the password.
    /// How it is written does not anticipate web-only: the table's column comprehends both.</summary>
    public string PasswordHash { get; set; } = "";

    /// <summary>Set once a code has been returned correctly. Null: the account
    /// is not usable, and no booking stands against it.</summary>
    public DateTime? VerifiedAt { get; set; }
    public DateTime? LastLoginAt { get; set; }

    /// <summary>The customer the login stands for — null until the first
    /// booking attaches one. Nullable BACKWARD compatible.</summary>
    public Guid? CustomerId { get; set; }

    /// <summary>Revocation cut-off: when the password was last set.
    /// Sessions issued before it are dead, which gives "log out everywhere" its first meaning
    /// — a signed cookie is alive until it expires even after the password changes.</summary>
    public DateTime? PasswordChangedAt { get; set; }

    /// <summary>Brute-force delay: failures since the last good login, and the
    /// moment until which `/login` says nothing and makes no call — the code-login register of
    /// ICMS_3, ported. `LockedUntil` is a UTC instant read against the server's clock; the
    /// message carries a time, never a duration, because two laptops' clocks disagree and a
    /// post-it does not.</summary>
    public int FailedLogins { get; set; }
    /// <summary>
    /// Compared with the server's UTC clock; FailedLogins resets on a good login.
    /// </summary>
    public DateTime? LockedUntil { get; set; }

    /// <summary>The terms version accepted when the account was created: the
    /// half the web must prove by its own mouth.
    /// Careless-versioning protection: terms that have changed since are offered again, the
    /// next time a logged-in customer makes a booking, and may be accepted. Per-version
    /// rather than a bool, so publishing new terms knocks nobody out into a dead end.
    /// Null predates this column — a key that fits either way.</summary>
    public string? TermsVersion { get; set; }

    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

/// <summary>A sign-in attempt's secret: a 6-digit number to the
/// phone, or — where no phone was given — returned on the kiosk in place of the SMS, which is what the kiosk and the web share. Only the hash
/// is kept, no different to a password. Web-leg only for now, but the scale does not refuse a phone
/// over everything else.</summary>
public class BookingAccountCode
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid AccountId { get; set; }
    /// <summary>
    /// Only the hash is stored; a code is accepted only while unexpired, with UsedAt null, and
    /// Attempts within limit.
    /// </summary>
    public string CodeHash { get; set; } = "";
    public DateTime ExpiresAt { get; set; }
    public int Attempts { get; set; }

    /// <summary>null until used — the same code cannot be used twice.</summary>
    public DateTime? UsedAt { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    /// <summary>"signup" (activate) or "change" (change the password) — named
    /// rather than bool, so a third reason does not force a column anywhere else.</summary>
    public string Purpose { get; set; } = "signup";
}

/// <summary>One logged-in browser: the bearer value in the cookie is a random
/// token, this row is its hash. No additions to the Identity shape — the cookie carries only
/// an identifier, OAuthDataProtectorAdapter in code.
/// Keeping a logged-in customer signed in on a machine that walked away is the wish of
/// every general customer and the terror of every security person: the art is the long
/// lifetime with little exposure — a cookie in the database can be struck out one by one,
/// which a signed value cannot — and a grace window of when the cookie was last renewed sits
/// over the rotation, so a browser losing write-back of its cookie makes nobody fall over.</summary>
public class BookingAccountSession
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public Guid AccountId { get; set; }
    /// <summary>
    /// Lookups hash the cookie value and compare here; the raw token is never stored.
    /// </summary>
    public string TokenHash { get; set; } = "";
    /// <summary>Carries both Max-Age and Expires: the "remember me" tick is
    /// what separates a weekend from a permanent fixture.</summary>
    public bool Persistent { get; set; }
    public DateTime ExpiresAt { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime RotatedAt { get; set; } = DateTime.UtcNow;

    /// <summary>Grace window: after rotation the old cookie is accepted until
    /// this moment — exactly like the 401-retry window of MachineToken,
    /// and exactly what MachineToken's relief window does not give: here it is a
    /// convenience, not a circuit breaker (MachineTokenRelief test on the register side).</summary>
    public string? PreviousTokenHash { get; set; }
    /// <summary>
    /// The previous hash is accepted only while the current time is before PreviousUntil; both
    /// clear or lapse together.
    /// </summary>
    public DateTime? PreviousUntil { get; set; }
}
