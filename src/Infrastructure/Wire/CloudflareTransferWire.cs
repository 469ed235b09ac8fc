using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

// Body of a domain transfer request. The auth code and the contacts are
// masked in ToString output.
internal sealed record CloudflareTransferWire(
    [property: JsonPropertyName("auth_code")]
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    string? AuthCode,
    [property: JsonPropertyName("privacy_mode")]
        string PrivacyMode,
    [property: JsonPropertyName("contacts")]
        CloudflareContactsWire? Contacts)
{
    /// <summary>
    /// This replaces the default member printing, so a new property stays out of ToString until it
    /// is added here.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        // A null AuthCode is omitted from the JSON but still prints as ***.
        builder.Append("AuthCode = ").Append("***");
        builder.Append(", PrivacyMode = ").Append(PrivacyMode);
        builder.Append(", Contacts = ").Append("***");
        return true;
    }
}
