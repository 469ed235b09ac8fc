using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>
/// Reads a domain, from a connection and a domain name. This is the one place where they
/// are turned into the connection and the name a read is about to need. It is shared, so
/// that the registration read and the zone read do not each do it on their own.
/// </summary>
/// <remarks>
/// A sandbox connection never reads a zone, so the zone read is refused against a sandbox.
/// </remarks>
internal sealed class CloudflareDomainLoader
{
    private readonly ICloudflareApi _api;

    public CloudflareDomainLoader(ICloudflareApi api) => _api = api;

    /// <summary>Reads the registration of the domain.</summary>
    public Task<CloudflareLoaded<CloudflareDomainInfo>> LoadRegistrationAsync(
        RegistrarConnection raw, RegistrarDomain domain, CancellationToken ct)
        => LoadAsync(raw, domain, (connection, name) => _api.GetRegistrationAsync(connection, name, ct));

    /// <summary>Reads the zone of the domain.</summary>
    public Task<CloudflareLoaded<CloudflareZone>> LoadZoneAsync(
        RegistrarConnection raw, RegistrarDomain domain, CancellationToken ct)
        => LoadAsync(raw, domain, (connection, name) =>
            connection.Environment == CloudflareEnvironment.Sandbox
                ? Task.FromResult(CloudflareReply<CloudflareZone>.Refused(CloudflareRefusal.NoSandbox))
                : _api.GetZoneAsync(connection, name, ct));

    /// <summary>
    /// Checks run in a fixed order, so a bad connection reports AccessDenied even when the name is
    /// bad too. The read runs only once both checks pass.
    /// </summary>
    private static async Task<CloudflareLoaded<T>> LoadAsync<T>(
        RegistrarConnection raw, RegistrarDomain domain,
        Func<CloudflareConnection, CloudflareDomainName, Task<CloudflareReply<T>>> read)
        where T : class
    {
        var connection = CloudflareConnection.TryCreate(raw);
        if (connection is null) return CloudflareLoaded<T>.Failed(CloudflareRefusal.AccessDenied);

        // A name that does not parse is reported as NotFound, and no request is made for it.
        var name = CloudflareDomainName.TryParse(domain.Name);
        if (name is null) return CloudflareLoaded<T>.Failed(CloudflareRefusal.NotFound);

        // For a zone read over a sandbox connection, this yields a NoSandbox refusal without
        // calling the API.
        var reply = await read(connection, name);

        // A refusal passes through unchanged. Only a reply without one keeps the connection and
        // name alongside its value.
        return reply.Refusal is { } refusal
            ? CloudflareLoaded<T>.Failed(refusal)
            : CloudflareLoaded<T>.Found(connection, name, reply.Value);
    }
}
