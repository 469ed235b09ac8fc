/*
 * Request body for registering a domain, carrying term length, renewal and privacy settings plus
 * contacts, with a text form that hides the contacts.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareRegisterWire(
    [property: JsonPropertyName("domain_name")] string DomainName,
    [property: JsonPropertyName("years")] int Years,
    [property: JsonPropertyName("auto_renew")] bool AutoRenew,
    [property: JsonPropertyName("privacy_mode")] string PrivacyMode,
    [property: JsonPropertyName("contacts")] CloudflareContactsWire Contacts)
{
    // Contact details are personal data and are never written out in text form.
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("DomainName = ").Append(DomainName);
        builder.Append(", Years = ").Append(Years);
        builder.Append(", AutoRenew = ").Append(AutoRenew);
        builder.Append(", PrivacyMode = ").Append(PrivacyMode);
        // The record's ToString calls this in place of its default member listing, so Contacts
        // always shows as three asterisks whatever it holds; returning true makes ToString add the
        // space before its closing brace.
        builder.Append(", Contacts = ").Append("***");
        return true;
    }
}
