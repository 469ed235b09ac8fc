namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

using System.Linq;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

// Finds out what an extension demands beyond a plain contact, by the JSON Schema of
// its registration: whether the schema defines contact extensions and whether it
// defines acknowledgements.
internal static class CloudflareExtensionReader
    {
    private const string ContactExtensions = "contact_extensions";
    private const string Acknowledgements = "acknowledgements";

    public static CloudflareExtension Read(string operation, CloudflareExtensionWire wire)
        {
        // A missing schema throws rather than being read as demanding nothing extra.
        CloudflareSchemaWire schema = wire.RegistrationSchema
            ?? throw CloudflareUnavailableException.Unexpected(operation, "the extension has no registration schema");

        return new CloudflareExtension(
            Defines(schema, ContactExtensions),
            Defines(schema, Acknowledgements));
        }

    // Whether the schema defines a member, which is a property of the object or one
    // of its required members.
    private static bool Defines(CloudflareSchemaWire schema, string member)
        {
        // A member counts whether it is declared as a property or only listed as required. A null
        // Properties or Required counts as not defining it.
        return (schema.Properties?.ContainsKey(member) ?? false)
            || (schema.Required?.Contains(member) ?? false);
        }
    }
