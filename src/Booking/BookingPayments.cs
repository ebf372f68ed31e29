/*
 * Immutable quote records: a priced line with its VAT rate, optionally carrying priced add-on
 * options.
 */
using System.Collections.Generic;

namespace Pos.Domain.Booking;

public sealed record QuoteLine(System.Guid ItemId, string Name, long PriceOre, int VatRate, IReadOnlyList<QuoteOption>? Options = null);

public sealed record QuoteOption(System.Guid ItemId, string Name, long PriceOre, int VatRate);
