using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for <c>contacts.registrant</c>. All three fields are
/// required by Cloudflare. <see cref="object.ToString"/> masks every value so personal
/// data never reaches logs.
/// </summary>
internal sealed record CloudflareContactWire(
    [property: JsonPropertyName("email")]       string                   Email,
    [property: JsonPropertyName("phone")]       string                   Phone,
    [property: JsonPropertyName("postal_info")] CloudflarePostalInfoWire PostalInfo)
{
    /// <summary>
    /// Only fixed placeholders are written here; a field added to this record stays out of ToString
    /// until it is appended below.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Email = ").Append("***");
        builder.Append(", Phone = ").Append("***");
        builder.Append(", PostalInfo = ").Append("***");
        return true;
    }
}
