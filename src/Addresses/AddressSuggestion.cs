/*
 * Records for address autocomplete, serialized to JSON under lowercase names; a search result
 * carries the suggestions plus a flag for whether the search was available.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Pos.Domain.Addresses;

/// <summary>
/// Dansk adressesøgning til autocompleten. `Line` samles af gade, nummer, etage og dør.
/// </summary>
public sealed record AddressSuggestion(
    [property: JsonPropertyName("text")] string Text,
    [property: JsonPropertyName("street")] string Street,
    [property: JsonPropertyName("number")] string Number,
    [property: JsonPropertyName("floor")] string Floor,
    [property: JsonPropertyName("door")] string Door,
    [property: JsonPropertyName("postalCode")] string PostalCode,
    [property: JsonPropertyName("city")] string City)
{
    /// <summary>
    /// Computed from the address parts on each read and left out of the JSON.
    /// </summary>
    [JsonIgnore]
    public string Line => DanishAddressText.Line(Street, Number, Floor, Door);
}

public sealed record AddressSearchResult(
    [property: JsonPropertyName("available")] bool Available,
    [property: JsonPropertyName("suggestions")] List<AddressSuggestion> Suggestions)
{
    /// <summary>
    /// Returns a new empty list on each access, so callers never share one mutable instance.
    /// </summary>
    public static AddressSearchResult None => new(false, new List<AddressSuggestion>());
}
