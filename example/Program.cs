// A short run of three of the library's jobs on data made here: a Z-report voucher,
// a booking slot search and a gift card amount check.
using Pos.Domain.Accounting;
using Pos.Domain.Booking;
using Pos.Domain.Entities;
using Pos.Domain.Enums;
using Pos.Domain.GiftCards;
using Pos.Domain.Ui;

// Posts one card sale through ZVoucherBuilder and prints its entries, then runs AvailabilityEngine
// over two days for one staff member using a plan from SegmentPlanner, then prints one gift card
// amount check; the three parts share no data.
var map = new AccountingMapping { DefaultSalesAccount = 1000, CashAccount = 5500, CardAccount = 5510, DankortAccount = 5520, RoundingAccount = 3900 };
var z = new ZReport { Id = Guid.NewGuid(), ReportNo = 12, RegisterId = "K1", PeriodEnd = new DateTime(2026, 12, 11, 18, 0, 0) };
// As the tests show for Dankort-branded debit cards, the payment is debited to DankortAccount and
// the line is credited to DefaultSalesAccount, so the +45000 and -45000 entries sum to zero.
var sale = new CashTransaction
{
    RegisterId = "K1", TransId = "T000000000001", Nr = 1, TransType = TransType.Sale,
    Lines = { new TransactionLine { Description = "Klip", AmountInOre = 45000, VatRate = 25 } },
    Payments = { new TransactionPayment { PaymentType = PaymentType.DebitCard, AmountOre = 45000, CardBrand = "DANKORT" } },
};
var voucher = ZVoucherBuilder.Build(z, [sale], map);
Console.WriteLine($"{voucher.Voucher.Text}: {(voucher.Ok ? "balancerer" : string.Join("; ", voucher.Errors))}");
foreach (var e in voucher.Voucher.Entries)
    Console.WriteLine($"  {e.Account} {ZVoucherBuilder.Kr(e.AmountOre),10} {e.Text}");

var staff = Guid.NewGuid();
var item = Guid.NewGuid();
// PlanFor hands this plan to every service request: one 45-minute active segment.
var plan = SegmentPlanner.Plan(new ServiceSpec(item, [new SegmentSpec(SegmentKind.Active, 45)]));
// The shop is open Monday and Tuesday 9–17, but the only working block is Monday 9–12, so Tuesday
// 15 December yields nothing and Monday's slots must end by noon local time.
var input = new AvailabilityInput
{
    TimeZone = BookingTime.Zone,
    Hours = new ShopHours([(1, 9 * 60, 17 * 60), (2, 9 * 60, 17 * 60)]),
    NowUtc = new DateTime(2026, 12, 13, 12, 0, 0, DateTimeKind.Utc),
    Staff = [new StaffAvailability { StaffId = staff, Working = [new WorkBlock(1, 9 * 60, 12 * 60)] }],
    Services = [new ServiceRequest(item)],
    PlanFor = (_, _) => plan,
    StepMin = 60,
};
var slots = AvailabilityEngine.FindSlots(input, new DateOnly(2026, 12, 14), new DateOnly(2026, 12, 15));
Console.WriteLine($"Ledige tider: {string.Join(", ", slots.Select(s => BookingTime.Danish(s.StartUtc)))}");

var type = new GiftCardType { Name = "Gavekort", MinAmount = 100m, MaxAmount = 2000m };
// AmountProblem gives null for an acceptable amount, so "ok" is printed only then.
Console.WriteLine(type.AmountProblem(5000) ?? "ok");
