namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

using System;
using System.Text;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

// Renders the calls the module makes onto the bodies Cloudflare takes; the contact
// is written by CloudflareContactMapper.
internal static class CloudflareBodyMapper
    {
    /// <summary>
    /// Years, auto-renew and the contact pass through as given. The domain is sent by its Name.
    /// </summary>
    public static CloudflareRegisterWire Registration(CloudflareRegistration registration)
        {
        return new CloudflareRegisterWire(
            registration.Domain.Name,
            registration.Years,
            registration.AutoRenew,
            PrivacyWord(registration.Privacy),
            CloudflareContactMapper.ToWire(registration.Contact));
        }

    public static CloudflareTransferWire Transfer(CloudflareTransfer transfer)
        {
        return new CloudflareTransferWire(
            EncodedCode(transfer.AuthCode),
            PrivacyWord(transfer.Privacy),
            CloudflareContactMapper.ToWire(transfer.Contact));
        }

    // The authorization code, base64 encoded as the API expects. A missing code
    // stays missing.
    public static string? EncodedCode(string? authCode)
        {
        // The code is UTF-8 encoded before base64, so "ab" becomes "YWI=". An empty code becomes
        // an empty string, not null.
        return authCode is null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(authCode));
        }

    private static string PrivacyWord(bool redaction)
        {
        // Privacy is only a flag here: true sends redaction and false sends off, so no other
        // mode can be requested.
        return CloudflareWords.WordOf(redaction ? CloudflarePrivacyMode.Redaction : CloudflarePrivacyMode.Off);
        }
    }
