using System.Text.Json;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure;

internal static class CloudflareJson
{
    public static string Write<T>(T value) => JsonSerializer.Serialize(value);

    /// <summary>Reads a body or answers null when it is not the shape that was expected.</summary>
    public static T? TryRead<T>(string? body)
        where T : class
    {
        try
        {
            // Default options apply, so names match case-sensitively and unknown properties are
            // ignored. A body of the JSON literal null yields null here, and Read turns that into
            // a fault.
            return JsonSerializer.Deserialize<T>(body!);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>Reads a body that has to be of the expected shape, and throws one domain fault when it is not.</summary>
    public static T Read<T>(string operation, string? body)
        where T : class =>
        TryRead<T>(body) ?? throw CloudflareUnavailableException.Unexpected(operation, "the answer is not JSON of the documented shape");
}

internal static class CloudflareStatusRanges
{
    private const int FirstSuccess = 200;
    private const int FirstRedirect = 300;
    private const int FirstServerError = 500;

    public static bool IsSuccess(System.Net.HttpStatusCode status)
    {
        var code = (int)status;
        // Only 2xx counts as success. For example, 204 passes but 304 does not.
        return code >= FirstSuccess && code < FirstRedirect;
    }

    /// <summary>
    /// Every code from 500 upward is a server error, including codes above 599.
    /// </summary>
    public static bool IsServerError(System.Net.HttpStatusCode status) => (int)status >= FirstServerError;
}
