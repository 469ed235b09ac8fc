using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for the <c>contacts</c> of a registration or transfer body. The only current field is
/// <see cref="Registrant"/>; <see cref="object.ToString"/> masks it so contact data
/// never reaches logs.
/// </summary>
internal sealed record CloudflareContactsWire(
    [property: JsonPropertyName("registrant")] CloudflareContactWire Registrant)
{
    /// <summary>
    /// Record ToString calls this method, so replacing it keeps the registrant out of any printed
    /// or logged form.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Registrant = ").Append("***");
        return true;
    }
}
