using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflarePageWire<T>(
    [property: JsonPropertyName("result")]      IReadOnlyList<T>      Result,
    [property: JsonPropertyName("result_info")] CloudflareResultInfoWire ResultInfo,
    [property: JsonPropertyName("success")]     bool?                 Success = null) where T : class;

internal sealed record CloudflareErrorWire(
    [property: JsonPropertyName("code")]    int?    Code,
    [property: JsonPropertyName("message")] string? Message)
{
    /// <summary>
    /// A record's ToString uses PrintMembers, so this replaces the default member list and prints
    /// only Code; Message is left out so error text never reaches printed output.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Code = ").Append(Code);
        return true;
    }
}

internal sealed record CloudflarePricingWire(
    [property: JsonPropertyName("currency")]          string Currency,
    [property: JsonPropertyName("registration_cost")] string RegistrationCost,
    [property: JsonPropertyName("renewal_cost")]      string RenewalCost);

internal sealed record CloudflareExtensionWire(
    [property: JsonPropertyName("registration_schema")] CloudflareSchemaWire RegistrationSchema);

internal sealed record CloudflarePostalInfoWire(
    [property: JsonPropertyName("name")]         string            Name,
    [property: JsonPropertyName("organization"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? Organization,
    [property: JsonPropertyName("address")]      CloudflareAddressWire Address)
{
    /// <summary>
    /// Name and Address always print as "***". Organization shows only whether it is null, so an
    /// absent organization stays distinguishable without revealing its value.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Name = ").Append("***");
        builder.Append(", Organization = ").Append(Organization == null ? "null" : "***");
        builder.Append(", Address = ").Append("***");
        return true;
    }
}

/// <summary>
/// Null optional fields are left out of the serialized body rather than sent as null. Proxied,
/// Comment and Data default to null, so they are omitted unless set.
/// </summary>
internal sealed record CloudflareRecordBodyWire(
    [property: JsonPropertyName("type")]                            string               Type,
    [property: JsonPropertyName("name")]                            string               Name,
    [property: JsonPropertyName("content"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? Content,
    [property: JsonPropertyName("ttl")]                             int                  Ttl,
    [property: JsonPropertyName("priority"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]  int?  Priority,
    [property: JsonPropertyName("proxied"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]  bool?   Proxied  = null,
    [property: JsonPropertyName("comment"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]  string? Comment = null,
    [property: JsonPropertyName("data"),    JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]  CloudflareCaaDataWire? Data = null);
