using System.Text;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// The API token, the environment it is for, and the account every call is
/// under.
/// </summary>
/// <remarks>
/// The host's API address is accepted only when it is empty or Cloudflare's
/// own (https, default port, no user info, query or fragment, and a path of
/// "/", "/client/v4" or "/client/v4/"). Calls always go to the shipped
/// address. The environment follows the host's test-mode switch.
/// </remarks>
internal sealed record CloudflareConnection(string AccountId, string Token, CloudflareEnvironment Environment)
{
    /// <summary>The API path without its trailing slash.</summary>
    private const string ApiPathWithoutSlash = "/client/v4";

    /// <summary>Root of the API.</summary>
    public Uri BaseUri => CloudflareEndpoints.BaseUri;

    /// <summary>
    /// The connection of one gateway call, or <c>null</c> when the account
    /// name or the token is missing or badly shaped, or when the host's API
    /// address is not Cloudflare's own.
    /// </summary>
    /// <remarks>
    /// A token is up to 128 ASCII letters, digits, hyphens or underscores.
    /// </remarks>
    public static CloudflareConnection? TryCreate(RegistrarConnection connection)
    {
        // Trimming comes before the shape checks, so stray spaces from the host's settings don't
        // reject an otherwise valid identifier or token. A null field rejects.
        string? accountId = connection.AccountName?.Trim();
        string? token = connection.ApiKey?.Trim();
        if (accountId is null || token is null || !IsIdentifier(accountId) || !IsToken(token))
        {
            return null;
        }
        // The environment is set from the host's test-mode switch, and only once the credentials
        // have passed their checks.
        return IsApiAddress(connection.ApiUrl)
            ? new CloudflareConnection(accountId, token, connection.TestMode ? CloudflareEnvironment.Sandbox : CloudflareEnvironment.Production)
            : null;
    }

    /// <summary>
    /// The account identifier's shape: 1 to 32 ASCII letters or digits.
    /// </summary>
    public static bool IsIdentifier(string text) => text.Length is >= CloudflareLimits.MinLength and <= CloudflareLimits.MaxIdentifierLength && text.All(char.IsAsciiLetterOrDigit);

    /// <summary>
    /// Only letters, digits, "-" and "_" are allowed, 1 to 128 of them. The token is therefore
    /// never trimmed or escaped again afterwards.
    /// </summary>
    private static bool IsToken(string text) => text.Length is >= 1 and <= 128 && text.All(character => char.IsAsciiLetterOrDigit(character) || character is '-' or '_');

    private static bool IsApiAddress(string? apiUrl)
    {
        // A blank address is accepted because calls always use BaseUri and never the host's
        // address.
        if (string.IsNullOrWhiteSpace(apiUrl))
        {
            return true;
        }
        return Uri.TryCreate(apiUrl.Trim(), UriKind.Absolute, out Uri? uri)
            && uri.Scheme == Uri.UriSchemeHttps
            && uri.IsDefaultPort
            && uri.UserInfo.Length == 0
            && uri.Query.Length == 0
            && uri.Fragment.Length == 0
            && string.Equals(uri.Host, CloudflareEndpoints.Host, StringComparison.OrdinalIgnoreCase)
            && uri.AbsolutePath is "/" or ApiPathWithoutSlash or CloudflareEndpoints.ApiPath;
    }

    /// <summary>Redacted: neither the account identifier nor the token is printed.</summary>
    private bool PrintMembers(StringBuilder builder)
    {
        // This replaces the record's generated member list, so ToString never prints the account
        // or token. A member added to the record must be added here by hand, or it won't appear.
        builder.Append("AccountId = ").Append("***");
        builder.Append(", Token = ").Append("***");
        builder.Append(", Environment = ").Append(Environment);
        return true;
    }
}
