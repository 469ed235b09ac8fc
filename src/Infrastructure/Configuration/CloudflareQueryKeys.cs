/*
 * Holds the query-parameter names the plugin puts on Cloudflare REST requests, as shared string
 * constants.
 */
namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Configuration;

/// <summary>Cloudflare REST query-parameter names used by the plugin.</summary>
internal static class CloudflareQueryKeys
{
    public const string Name = "name";
    public const string AccountId = "account.id";
    public const string Type = "type";
    public const string Page = "page";
    public const string PerPage = "per_page";
    public const string Cursor = "cursor";
    /// <summary>
    /// Term is sent as the short key q, not its constant name.
    /// </summary>
    public const string Term = "q";
    public const string Limit = "limit";
}
