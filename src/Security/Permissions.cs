using System.Collections.Frozen;
using Pos.Domain.Enums;

namespace Pos.Domain.Security;

/// <summary>
/// The permission catalogue: every right a clerk can hold, with its Danish name and the area it lives
/// in. The key is the stable string stored for a role; names are display only, so they can be edited
/// without stranding any data.
/// </summary>
public static class Permissions
{
    /// <summary>Where the right is drawn: the POS drawer or the Backoffice drawer.</summary>
    public const string AreaPos = "pos";

    /// <summary>
    /// Backoffice rights carry this area even where their key starts with "bo.booking". DefaultsFor
    /// groups rights by this area, not by key prefix.
    /// </summary>
    public const string AreaBackoffice = "bo";

    // ---- Sell things: POS tab "Salg" ----
    public const string PosSale = "pos.sale";
    public const string PosIntake = "pos.intake";
    public const string PosPickup = "pos.pickup";
    public const string PosReturn = "pos.return";
    /// <summary>
    /// This key and the next are held back from the shared default bundle, so the Manager and Owner
    /// defaults are the only built-in roles that hold them.
    /// </summary>
    public const string PosReturnOverLimit = "pos.return.over-limit";
    public const string PosReturnNoReceipt = "pos.return.no-receipt";
    public const string PosCustomerCreate = "pos.customer.create";
    public const string PosCustomerAccountSale = "pos.customer.account-sale";
    public const string PosLoyaltyAdjust = "pos.loyalty.adjust";
    public const string PosClaims = "pos.claims";

    // ---- Discounts and prices: POS tab "Rabat og pris" ----
    public const string PosDiscountLine = "pos.discount.line";
    /// <summary>
    /// This entry is flagged HasLimit in the catalogue, so holding it goes with a percentage ceiling
    /// rather than acting as a plain yes/no right.
    /// </summary>
    public const string PosDiscountMaxPercent = "pos.discount.max-percent";
    public const string PosPriceOverride = "pos.price.override";
    public const string PosVoidLineAfterPrint = "pos.void-line-after-print";

    // ---- Till and cash: POS tab "Skuffe og kontanter" ----
    public const string PosDrawerOpen = "pos.drawer.open";
    public const string PosCashInOut = "pos.cash.inout";
    public const string PosCashCount = "pos.cash.count";

    // ---- Reports, copies and day end: POS tab "Rapporter og kopier" ----
    public const string PosReportX = "pos.report.x";
    /// <summary>
    /// The Z report (day end) is not in the shared bundle, unlike the X report. Only the Manager
    /// and Owner defaults include it.
    /// </summary>
    public const string PosReportZ = "pos.report.z";
    public const string PosReceiptCopy = "pos.receipt.copy";

    // ---- Setup on the till: POS tab "Opsætning" ----
    public const string PosSettings = "pos.settings";
    public const string PosTraining = "pos.training";
    /// <summary>
    /// Both backoffice-from-till rights are POS-area, so the Manager default picks them up with the
    /// other POS rights.
    /// </summary>
    public const string PosBackofficeEmbedded = "pos.backoffice-embedded";
    public const string PosBackofficeLogin = "pos.backoffice-login";

    // ---- Time booking ("Tidsbestilling") ----
    public const string BookingEdit = "booking.edit";
    /// <summary>
    /// Keys are stored as-is and compared ordinally, so this spelling must be kept exactly as
    /// written.
    /// </summary>
    public const string BookingCancelFee = "booking.cancelFee";
    /// <summary>The colour cards.</summary>
    public const string BookingColourFormula = "booking.colour-formula";
    public const string BookingHealth = "booking.health";
    public const string BookingJournal = "booking.journal";
    public const string BookingPhotos = "booking.photos";

    // ---- Backoffice: each work area needs its own permission ----
    public const string BoOverview = "bo.overview";
    public const string BoCatalogEdit = "bo.catalog.edit";
    public const string BoCatalogDelete = "bo.catalog.delete";
    public const string BoCustomers = "bo.customers";
    public const string BoReceipts = "bo.receipts";
    public const string BoReports = "bo.reports";
    public const string BoSaft = "bo.saft";
    public const string BoCash = "bo.cash";
    public const string BoTerminals = "bo.terminals";
    public const string BoLayout = "bo.layout";
    public const string BoClerksRoles = "bo.clerks-roles";
    public const string BoSettings = "bo.settings";
    public const string BoShopsRegisters = "bo.shops-registers";
    public const string BoAccounting = "bo.accounting";
    public const string BoLoyalty = "bo.loyalty";
    public const string BoClipCards = "bo.clipcards";
    public const string BoGiftCards = "bo.giftcards";
    public const string BoClaims = "bo.claims";
    public const string BoStaffReport = "bo.reports.staff";
    public const string BoBooking = "bo.booking";
    public const string BoBookingPayments = "bo.booking.payments";
    /// <summary>
    /// Several booking rights exist twice, once as a till key and once as a "bo." key. Granting one
    /// does not grant the other.
    /// </summary>
    public const string BoBookingColourFormula = "bo.booking.colour-formula";
    public const string BoBookingCancelFee = "bo.booking.cancel-fee";
    public const string BoBookingHealth = "bo.booking.health";
    /// <summary>The access log behind the health details.</summary>
    public const string BoBookingHealthLog = "bo.booking.health-log";
    public const string BoBookingJournal = "bo.booking.journal";
    public const string BoBookingPhotos = "bo.booking.photos";
    public const string BoStock = "bo.stock";
    public const string BoSupport = "bo.support";

    /// <summary>Support sees support tickets across every clerk in the business — not just their own.</summary>
    public const string BoSupportAll = "bo.support.all";

    /// <summary>The catalogue for a tenant. Bookings is an optional module: with it off the booking
    /// rights are left out of what is offered.</summary>
    public static IReadOnlyList<PermissionInfo> AllFor(bool booking) => booking ? WithBooking : BaseRights;

    /// <summary>For membership checks: with Bookings off the booking rights are not part of the set.
    /// Both sets are built once.</summary>
    public static IReadOnlySet<string> AllKeysFor(bool booking) => booking ? KeysWithBooking : KeysWithoutBooking;

    /// <summary>Look a permission up by key, or null when the key is unknown.</summary>
    /// <remarks>Resolves against the FULL catalogue: a stored role row may grant a booking right that the
    /// current tenant no longer offers (module switched off).</remarks>
    public static PermissionInfo? Find(string key) => WithBooking.FirstOrDefault(p => p.Key == key);

    /// <summary>Does the catalogue know this right?</summary>
    /// <remarks>Always the full catalogue — "known" for a stored row doesn't depend on the tenant's module.</remarks>
    public static bool IsKnown(string key) => KeysWithBooking.Contains(key);

    /// <summary>The built-in bundle for a system role, with the booking module on.</summary>
    public static IReadOnlySet<string> DefaultsFor(ClerkRole kind) => DefaultsFor(kind, booking: true);

    /// <summary>The built-in bundle for a system role; booking rights are included only when the
    /// module is on.</summary>
    public static IReadOnlySet<string> DefaultsFor(ClerkRole kind, bool booking)
    {
        // The sales drawer's daily work — shared by every role.
        HashSet<string> salg =
        [
            PosSale, PosIntake, PosPickup, PosReturn,
            PosCustomerCreate, PosCustomerAccountSale,
            PosDiscountLine, PosDiscountMaxPercent, PosPriceOverride, PosVoidLineAfterPrint,
            PosDrawerOpen, PosCashCount, PosReportX, PosReceiptCopy,
        ];

        // With bookings on, every role can also book, read colour formulas and keep journal notes.
        if (booking)
        {
            // These three are added before the role switch, so even a role with no matching case
            // keeps them when the module is on. The other booking rights (cancel fee, health,
            // photos and every bo.booking key) are not in this shared bundle.
            salg.Add(BookingEdit);
            salg.Add(BookingColourFormula);
            salg.Add(BookingJournal);
        }

        // Any role not listed here falls through to the shared sales bundle alone.
        switch (kind)
        {
            // Training is the only built-in role given training mode. Manager excludes it
            // explicitly, and Owner gets it only because it takes every key.
            case ClerkRole.Training:
                salg.Add(PosTraining);
                return salg;

            // Manager: every POS right except training mode, plus every backoffice right.
            case ClerkRole.Manager:
                // Rights left out of the shared bundle come in here, such as over-limit and
                // no-receipt returns, cash in/out, the Z report and POS settings. With booking on,
                // this also brings the remaining POS booking rights, because they are tagged
                // AreaPos.
                salg.UnionWith(AllFor(booking).Where(p => p.Area == AreaPos && p.Key != PosTraining).Select(p => p.Key));
                // This takes every backoffice right offered to the tenant, including support-all
                // and, with the module on, the booking backoffice rights.
                salg.UnionWith(AllFor(booking).Where(p => p.Area == AreaBackoffice).Select(p => p.Key));
                return salg;

            // Owner returns the shared catalogue set instead of building from salg. Anything added
            // to salg above has no effect here, and Owner holds every right, including training
            // mode.
            case ClerkRole.Owner:
                // Owner: every right the tenant is offered.
                return AllKeysFor(booking);
        }

        // Roles other than Training, Manager and Owner get the sales drawer's daily work, plus the
        // three booking rights when the module is on.
        return salg;
    }

    static readonly PermissionInfo[] BaseRights =
    [
        // POS drawer tab 1 — Salg
        new(PosSale, "Sælge", "Salg", AreaPos),
        new(PosIntake, "Indlevering (ordrer)", "Salg", AreaPos),
        new(PosPickup, "Afhentning", "Salg", AreaPos),
        new(PosReturn, "Retur", "Salg", AreaPos),
        new(PosReturnOverLimit, "Retur over beløbsgrænsen uden godkendelse", "Salg", AreaPos),
        new(PosReturnNoReceipt, "Retur uden kvittering", "Salg", AreaPos),
        new(PosCustomerCreate, "Oprette kunder", "Salg", AreaPos),
        new(PosCustomerAccountSale, "Salg på kundekonto (betal senere)", "Salg", AreaPos),
        new(PosLoyaltyAdjust, "Justere stempler og point (Loyalitet)", "Salg", AreaPos),
        new(PosClaims, "Afgøre reklamationer (gratis omgang, refusion, erstatning)", "Salg", AreaPos),

        // POS tab 2 — Rabat og pris
        new(PosDiscountLine, "Rabat på linjer", "Rabat og pris", AreaPos),
        new(PosDiscountMaxPercent, "Højeste rabat (%)", "Rabat og pris", AreaPos, HasLimit: true),
        new(PosPriceOverride, "Ændre pris / åben pris", "Rabat og pris", AreaPos),
        new(PosVoidLineAfterPrint, "Annullere linjer efter udskrift", "Rabat og pris", AreaPos),

        // POS tab 3 — Skuffe og kontanter
        new(PosDrawerOpen, "Åbne skuffen uden salg", "Skuffe og kontanter", AreaPos),
        new(PosCashInOut, "Kontant ind/ud", "Skuffe og kontanter", AreaPos),
        new(PosCashCount, "Kasseoptælling", "Skuffe og kontanter", AreaPos),

        // POS tab 4 — Rapporter og kopier
        new(PosReportX, "X-rapport", "Rapporter og kopier", AreaPos),
        new(PosReportZ, "Dagsafslutning (Z-rapport)", "Rapporter og kopier", AreaPos),
        new(PosReceiptCopy, "Kopi af kvittering", "Rapporter og kopier", AreaPos),

        // POS tab 5 — Opsætning
        new(PosSettings, "Opsætning på kassen", "Opsætning", AreaPos),
        new(PosTraining, "Træningstilstand", "Opsætning", AreaPos),
        new(PosBackofficeEmbedded, "Backoffice i kassen", "Opsætning", AreaPos),
        new(PosBackofficeLogin, "Log ind i backoffice fra kassen", "Opsætning", AreaPos),

        // Backoffice tabs
        new(BoOverview, "Overblik", "Backoffice", AreaBackoffice),
        new(BoCatalogEdit, "Varer og grupper: oprette og rette", "Backoffice", AreaBackoffice),
        new(BoCatalogDelete, "Varer og grupper: slette og gendanne", "Backoffice", AreaBackoffice),
        new(BoCustomers, "Kunder, ordrer og salg", "Backoffice", AreaBackoffice),
        new(BoReceipts, "Kvitteringer", "Backoffice", AreaBackoffice),
        new(BoReports, "Rapporter og kasseoptællinger", "Backoffice", AreaBackoffice),
        new(BoSaft, "Salgsregistrering og SAF-T", "Backoffice", AreaBackoffice),
        new(BoCash, "Kassebeholdning", "Backoffice", AreaBackoffice),
        new(BoTerminals, "Betalingsterminaler", "Backoffice", AreaBackoffice),
        new(BoLayout, "Printere, kvitterings- og mærkelayout, udseende", "Backoffice", AreaBackoffice),
        new(BoClerksRoles, "Ekspedienter, roller og brugere", "Backoffice", AreaBackoffice),
        new(BoSettings, "Indstillinger (valuta, importstandarder, rabatter)", "Backoffice", AreaBackoffice),
        new(BoShopsRegisters, "Butikker og kasser", "Backoffice", AreaBackoffice),
        new(BoAccounting, "Regnskab (overførsel af Z-rapporter og fakturaer)", "Backoffice", AreaBackoffice),
        new(BoLoyalty, "Loyalitet (programmer, medlemmer, justering og rapport)", "Backoffice", AreaBackoffice),
        new(BoClipCards, "Klippekort (korttyper, solgte kort, annullering og skyldig værdi)", "Backoffice", AreaBackoffice),
        new(BoGiftCards, "Gavekort (korttyper, udbydere, solgte kort, annullering, skyldig værdi og afstemning)", "Backoffice", AreaBackoffice),
        new(BoClaims, "Reklamationer og uafhentede ordrer", "Backoffice", AreaBackoffice),
        new(BoStock, "Lager (beholdning, varemodtagelse, regulering, optælling og lagerværdi)", "Backoffice", AreaBackoffice),
        new(BoStaffReport, "Medarbejderrapport (salg, drikkepenge og provision pr. medarbejder, eksport til løn)", "Backoffice", AreaBackoffice),
        new(BoSupport, "Kontakt support (supportsager til leverandøren)", "Backoffice", AreaBackoffice),
        new(BoSupportAll, "Se alle virksomhedens supportsager", "Backoffice", AreaBackoffice),
    ];

    /// <summary>Tidsbestilling: the booking rights, offered only when the booking module is on.</summary>
    static readonly PermissionInfo[] BookingPermissions =
    [
        new(BookingEdit, "Book, flyt og aflys tider", "Tidsbestilling", AreaPos),
        new(BookingCancelFee, "Træk gebyr for udeblivelse og sen aflysning", "Tidsbestilling", AreaPos),
        new(BoBooking, "Tidsbestilling (kalender, behandlinger, medarbejdere)", "Backoffice", AreaBackoffice),
        new(BoBookingPayments, "Onlinebetalinger: Stripe, betalingsregler og refusion", "Backoffice", AreaBackoffice),
        new(BookingColourFormula, "Farvekort: se og skrive farveformler", "Tidsbestilling", AreaPos),
        new(BoBookingColourFormula, "Farvekort: se og skrive farveformler", "Backoffice", AreaBackoffice),
        new(BoBookingCancelFee, "Træk gebyr for udeblivelse og sen aflysning", "Backoffice", AreaBackoffice),
        new(BookingHealth, "Helbredsoplysninger: se og skrive", "Tidsbestilling", AreaPos),
        new(BoBookingHealth, "Helbredsoplysninger: se og skrive", "Backoffice", AreaBackoffice),
        new(BoBookingHealthLog, "Helbredsoplysninger: se adgangsloggen", "Backoffice", AreaBackoffice),
        new(BookingJournal, "Behandlingsjournal: se og skrive noter", "Tidsbestilling", AreaPos),
        new(BoBookingJournal, "Behandlingsjournal: se og skrive noter", "Backoffice", AreaBackoffice),
        new(BookingPhotos, "Før/efter-fotos: tage og se", "Tidsbestilling", AreaPos),
        new(BoBookingPhotos, "Før/efter-fotos: se, slette og ændre samtykke", "Backoffice", AreaBackoffice),
    ];

    /// <summary>
    /// Static fields initialise in text order, so this must stay below BaseRights and
    /// BookingPermissions, and All, AllKeys and the key sets must stay below it. Moved above them,
    /// it would read null arrays.
    /// </summary>
    static readonly PermissionInfo[] WithBooking = [.. BaseRights, .. BookingPermissions];

    /// <summary>The full catalogue, booking rights included; <see cref="AllFor"/> gives a tenant's view.</summary>
    public static readonly IReadOnlyList<PermissionInfo> All = WithBooking;

    /// <summary>Every known key, for validating that a stored permission actually exists.</summary>
    public static readonly IReadOnlySet<string> AllKeys = All.Select(p => p.Key).ToHashSet(StringComparer.Ordinal);

    /// <summary>
    /// These are ordinal, case-sensitive sets, so a stored key must match the constant exactly.
    /// IsKnown and the Owner defaults use these sets directly.
    /// </summary>
    static readonly IReadOnlySet<string> KeysWithBooking = WithBooking.Select(p => p.Key).ToHashSet(StringComparer.Ordinal);
    /// <summary>
    /// Without Bookings, the Owner defaults are exactly these keys, because DefaultsFor returns
    /// this set itself rather than a copy.
    /// </summary>
    static readonly IReadOnlySet<string> KeysWithoutBooking = BaseRights.Select(p => p.Key).ToHashSet(StringComparer.Ordinal);
}
