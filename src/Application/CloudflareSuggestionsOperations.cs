using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>
/// Domain suggestions from Cloudflare's search, adapted to the sdk's suggestion: the names found
/// are filtered to the requested TLDs and cut to the requested count.
/// </summary>
internal sealed class CloudflareSuggestionsOperations
{
    private readonly ICloudflareApi _api;

    public CloudflareSuggestionsOperations(ICloudflareApi api)
        => _api = api;

    public async Task<ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>> GetSuggestionsAsync(
        RegistrarSuggestionsContext context, CancellationToken ct)
    {
        // A connection that cannot be used is denied before the sandbox check.
        var connection = CloudflareConnection.TryCreate(context.Connection);
        if (connection is null)
            return CloudflareOutcomes.Denied<IReadOnlyList<RegistrarSuggestion>>();

        // The sandbox creates nothing for registration, so its search cannot report what could be
        // bought: offering it to a customer would turn the refusal into a false availability. The
        // decision is here rather than in the client so no other operation is affected.
        if (connection.Environment == CloudflareEnvironment.Sandbox)
            return ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>.NotSupported();

        var query = context.Query.Trim();
        // A DNS name is at most 253 characters, so a longer query cannot be a name. A limit below
        // 1 is refused the same way.
        if (query.Length is 0 or > CloudflareLimits.MaxNameLength || context.Limit < CloudflareLimits.MinSuggestions)
            return ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>
                .Refused(RegistrarRefusalReason.InvalidDomain);

        var reply = await _api.SearchAsync(connection, query, context.Limit, ct).ConfigureAwait(false);
        if (reply.Refusal is { } refusal)
            return CloudflareOutcomes.Refused<IReadOnlyList<RegistrarSuggestion>>(refusal);

        // An empty TLD list keeps every name. Matching is ordinal, so the case must agree. The
        // filter runs after the search, so fewer than Limit names may come back, and every
        // suggestion carries a null second value.
        return ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>.Done(reply.Value
            .Where(name => context.Tlds.Count is 0 || context.Tlds.Contains(name.Extension, StringComparer.Ordinal))
            .Take(context.Limit)
            .Select(name => new RegistrarSuggestion(name.Name, null))
            .ToList());
    }
}
