using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>
/// What reading a Cloudflare domain comes back with: either the value, or the reason it
/// could not be read.
/// </summary>
internal sealed class CloudflareLoaded<T> where T : class
{
    /// <summary>
    /// Found sets all three fields and Failed leaves the connection and name null, so a null here
    /// means the read failed.
    /// </summary>
    private readonly CloudflareConnection? _connection;
    private readonly CloudflareDomainName? _name;
    private readonly CloudflareReply<T> _reply;

    private CloudflareLoaded(
        CloudflareConnection? connection, CloudflareDomainName? name, CloudflareReply<T> reply)
    {
        _connection = connection;
        _name = name;
        _reply = reply;
    }

    /// <summary>Why the read failed, or <c>null</c> when it did not.</summary>
    public CloudflareRefusal? Refusal => _reply.Refusal;

    /// <summary>The connection the value was read over. Read only once the read succeeded.</summary>
    public CloudflareConnection Connection => _connection ?? throw NothingLoaded();

    /// <summary>The domain name the value was read for. Read only once the read succeeded.</summary>
    public CloudflareDomainName Name => _name ?? throw NothingLoaded();

    /// <summary>The value. Read only once the read succeeded.</summary>
    public T Value => _reply.Value;

    /// <summary>
    /// The value is wrapped as an answered reply so that Refusal and Value both come from that one
    /// reply.
    /// </summary>
    public static CloudflareLoaded<T> Found(
        CloudflareConnection connection, CloudflareDomainName name, T value)
        => new(connection, name, CloudflareReply<T>.Answered(value));

    /// <summary>
    /// After this, Connection and Name throw InvalidOperationException, so callers check Refusal
    /// first.
    /// </summary>
    public static CloudflareLoaded<T> Failed(CloudflareRefusal refusal)
        => new(null, null, CloudflareReply<T>.Refused(refusal));

    private static InvalidOperationException NothingLoaded()
        => new("The read failed, so there is nothing loaded.");
}
