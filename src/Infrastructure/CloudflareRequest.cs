/*
 * Describes one call to Cloudflare and unwraps the JSON envelope of its answer. A body that does
 * not parse, one whose success flag is not true, or a single-result answer with no result each
 * becomes the same kind of domain fault, carrying the call's operation name.
 */
using System.Text;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure;

internal sealed record CloudflareCall(
    string Operation,
    HttpMethod Method,
    string PathAndQuery,
    string? Content = null,
    bool NotFoundIsAbsence = false,
    bool FollowsRedirect = false)
{
    /// <summary>
    /// Only the operation and the method are printed, so the path, query, body and flags of a call
    /// stay out of ToString and any log that prints it.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Operation = ").Append(Operation);
        builder.Append(", Method = ").Append(Method);
        return true;
    }
}

internal static class CloudflareEnvelopes
{
    public static T ResultOf<T>(string operation, string? body)
        where T : class
    {
        var envelope = CloudflareJson.Read<Wire.CloudflareResultWire<T>>(operation, body);
        RequireSucceeded(operation, envelope.Success);
        return envelope.Result ?? throw CloudflareUnavailableException.Unexpected(operation, "the answer holds no result");
    }

    public static Wire.CloudflarePageWire<T> PageOf<T>(string operation, string? body)
        where T : class
    {
        var envelope = CloudflareJson.Read<Wire.CloudflarePageWire<T>>(operation, body);
        RequireSucceeded(operation, envelope.Success);
        return envelope;
    }

    private static void RequireSucceeded(string operation, bool? success)
    {
        // A missing success flag is treated the same as false, so an answer must say true outright
        // to pass.
        if (success is not true)
        {
            throw CloudflareUnavailableException.Unexpected(operation, "the answer does not say the call succeeded");
        }
    }
}
