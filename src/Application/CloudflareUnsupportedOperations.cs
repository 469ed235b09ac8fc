using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>
/// The sdk's registrar operations Cloudflare does not support. The domain is still loaded, so a
/// connection or domain that cannot be used is refused as such rather than as unsupported.
/// </summary>
internal sealed class CloudflareUnsupportedOperations
{
    private readonly CloudflareDomainLoader _loader;

    public CloudflareUnsupportedOperations(CloudflareDomainLoader loader)
        => _loader = loader;

    /// <summary>
    /// Loads the registration and answers NotSupported, or the refusal met while loading it.
    /// </summary>
    public async Task<ValueResult<T, RegistrarRefusalReason>> ValueAsync<T>(
        RegistrarConnection connection, RegistrarDomain domain, CancellationToken ct)
        where T : class
    {
        // A loader refusal takes the place of NotSupported, so an unknown domain reports its own
        // refusal.
        var loaded = await _loader.LoadRegistrationAsync(connection, domain, ct).ConfigureAwait(false);
        return loaded.Refusal is { } refusal
            ? CloudflareOutcomes.ValueFailure<T>(refusal)
            : ValueResult<T, RegistrarRefusalReason>.NotSupported();
    }

    /// <summary>
    /// The same loading, for an action.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> ActionAsync(
        RegistrarConnection connection, RegistrarDomain domain, CancellationToken ct)
    {
        // Same precedence as ValueAsync: the loader's refusal wins over NotSupported.
        var loaded = await _loader.LoadRegistrationAsync(connection, domain, ct).ConfigureAwait(false);
        return loaded.Refusal is { } refusal
            ? CloudflareOutcomes.ActionFailure(refusal)
            : OperationResult<RegistrarRefusalReason>.NotSupported();
    }
}
