/*
 * One domain entry in a transfer-check request body.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// A null AuthCode is omitted from the JSON, not written as null.
/// </summary>
internal sealed record CloudflareTransferCheckDomainWire(
    [property: JsonPropertyName("domain_name")] string DomainName,
    [property: JsonPropertyName("auth_code")] [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? AuthCode)
{
    // The auth code is a secret and never appears in ToString output.
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("DomainName = ").Append(DomainName);
        builder.Append(", AuthCode = ").Append("***");
        // Returning true makes ToString put a space before the closing brace.
        return true;
    }
}
