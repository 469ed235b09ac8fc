using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// Cloudflare's requirements over the host's contact shape.
/// </summary>
/// <remarks>
/// All of a person's details must be present: a two-letter country, a phone
/// number in the expected shape, and the person's name, e-mail, address,
/// city, state and postal code.
/// </remarks>
internal static class CloudflareContacts
{
    /// <summary>The number of letters an ISO 3166 alpha-2 country code has.</summary>
    private const int CountryCodeLength = 2;

    /// <summary>The leading character every international number has.</summary>
    private const char PhonePrefix = '+';

    /// <summary>The separator between the country calling code and the subscriber number.</summary>
    private const char PhoneSeparator = '.';

    /// <summary>The most digits a country calling code has.</summary>
    private const int MaxCallingCodeDigits = 3;

    /// <summary>
    /// <c>true</c> when every one of the contact details is filled in and the
    /// phone number is shaped like the one Cloudflare asks for.
    /// </summary>
    public static bool IsComplete(RegistrarContact contact)
    {
        // The country is checked after trimming. It must be two ASCII letters of either case;
        // whether it names a real country is not checked.
        string country = contact.Country.Trim();
        // Every check must pass. Any blank field, or a phone number of the wrong shape, makes the
        // contact incomplete.
        return country.Length == CountryCodeLength
            && country.All(char.IsAsciiLetter)
            && IsPhone(PhoneOf(contact))
            && !string.IsNullOrWhiteSpace(contact.FirstName)
            && !string.IsNullOrWhiteSpace(contact.LastName)
            && !string.IsNullOrWhiteSpace(contact.Email)
            && !string.IsNullOrWhiteSpace(contact.Address1)
            && !string.IsNullOrWhiteSpace(contact.City)
            && !string.IsNullOrWhiteSpace(contact.State)
            && !string.IsNullOrWhiteSpace(contact.PostalCode);
    }

    /// <summary>The contact's phone number in the plugin's own shape.</summary>
    /// <remarks>
    /// The structured number renders in its EPP form; the text one stands in
    /// when it is all there is.
    /// </remarks>
    public static string PhoneOf(RegistrarContact contact) => contact.PhoneNumber?.ToEpp() ?? contact.Phone.Trim();

    /// <summary>
    /// <c>true</c> when <paramref name="phone"/> is a leading <c>+</c>, a country
    /// calling code made of 1 to 3 digits, a single <c>.</c> and a non-empty
    /// subscriber number made of digits of its own.
    /// </summary>
    private static bool IsPhone(string phone)
    {
        // An empty number, or one without the leading "+", is rejected before splitting.
        if (phone.Length == 0 || phone[0] != PhonePrefix)
        {
            return false;
        }
        // More than one "." gives more than two parts and fails. "+1.5555550100" passes, while
        // "+44.20.7946" and "+1 555" fail.
        string[] parts = phone[1..].Split(PhoneSeparator);
        // The subscriber number has no length limit; it only needs at least one digit.
        return parts.Length == 2
            && parts[0].Length is >= 1 and <= MaxCallingCodeDigits
            && parts[0].All(char.IsAsciiDigit)
            && parts[1].Length > 0
            && parts[1].All(char.IsAsciiDigit);
    }
}
