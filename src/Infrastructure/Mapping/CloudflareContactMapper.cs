/*
 * Builds the contact body from the inside out: the address goes into the postal info, the postal
 * info joins email and phone in a contact, and that contact is wrapped as the contacts record.
 */
namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

using global::Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

// Writes a registrar contact in the shape Cloudflare takes it in a body.
internal static class CloudflareContactMapper
    {
    public static CloudflareContactsWire ToWire(RegistrarContact contact)
        {
        // The two address lines become one: "1 Main St" and " Unit 4 " give "1 Main St, Unit 4",
        // and a blank second line is left out.
        string address = string.IsNullOrWhiteSpace(contact.Address2)
            ? contact.Address1.Trim()
            : contact.Address1.Trim() + ", " + contact.Address2!.Trim();
        // A blank organization is sent as null rather than as an empty string.
        string? organization = string.IsNullOrWhiteSpace(contact.Organization) ? null : contact.Organization!.Trim();

        var address1 = new CloudflareAddressWire(
            address,
            contact.City.Trim(),
            contact.State.Trim(),
            contact.PostalCode.Trim(),
            contact.Country.Trim().ToUpperInvariant());
        var postalInfo = new CloudflarePostalInfoWire(
            contact.FirstName.Trim() + " " + contact.LastName.Trim(),
            organization,
            address1);
        var wire = new CloudflareContactWire(
            contact.Email.Trim(),
            CloudflareContacts.PhoneOf(contact),
            postalInfo);

        return new CloudflareContactsWire(wire);
        }
    }
