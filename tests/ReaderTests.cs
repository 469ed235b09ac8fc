using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

namespace CloudflareRegistrar.Tests;

/// <summary>The readers' refusals of answers that do not hold.</summary>
public sealed class ReaderTests
{
    private static readonly CloudflareDomainName Example = CloudflareDomainName.TryParse("example.com")!;

    [Fact]
    public void Domain_reader_lets_only_pending_statuses_go_without_an_expiry()
    {
        static CloudflareDomainInfo Read(string status) => CloudflareDomainReader.Read(
            "GetRegistration", Example, new CloudflareRegistrationWire("example.com", status, null, true, "redaction", false));

        Assert.Equal(CloudflareDomainStatus.RegistrationPending, Read("registration_pending").Status);
        Assert.Equal(CloudflareDomainStatus.TransferPending, Read("transfer_pending").Status);
        Assert.True(Read("transfer_pending").Privacy);
        Assert.Throws<CloudflareUnavailableException>(() => Read("active"));
        Assert.Throws<CloudflareUnavailableException>(() => Read("Active"));
        Assert.Throws<CloudflareUnavailableException>(() => CloudflareDomainReader.Read(
            "GetRegistration", Example, new CloudflareRegistrationWire("other.com", "active", DateTimeOffset.UtcNow, true, "off", false)));
    }
}
