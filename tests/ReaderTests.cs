/*
 * Feeds hand-built wire objects straight into the static readers and checks which answers they
 * accept and which they reject by throwing CloudflareUnavailableException. Each reader is given
 * the name of the operation and, where one applies, the domain that was asked for, and a reply
 * that names another domain is rejected. A reply whose fields contradict one another is thrown out
 * whole and never read in part.
 */
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

namespace CloudflareRegistrar.Tests;

/// <summary>The readers' refusals of answers that do not hold.</summary>
public sealed class ReaderTests
{
    /// <summary>
    /// TryParse returns null for a name it cannot read; example.com parses, so the null-forgiving
    /// operator holds.
    /// </summary>
    private static readonly CloudflareDomainName Example = CloudflareDomainName.TryParse("example.com")!;

    [Fact]
    public void Domain_reader_lets_only_pending_statuses_go_without_an_expiry()
    {
        // Every reply built here has a null expiry, so only the status changes from case to case.
        static CloudflareDomainInfo Read(string status) => CloudflareDomainReader.Read(
            "GetRegistration", Example, new CloudflareRegistrationWire("example.com", status, null, true, "redaction", false));

        // Pending statuses are read without an expiry.
        Assert.Equal(CloudflareDomainStatus.RegistrationPending, Read("registration_pending").Status);
        Assert.Equal(CloudflareDomainStatus.TransferPending, Read("transfer_pending").Status);
        // The redaction setting is read as privacy on.
        Assert.True(Read("transfer_pending").Privacy);
        // An active registration with no expiry is refused, whether the status is written active
        // or Active.
        Assert.Throws<CloudflareUnavailableException>(() => Read("active"));
        Assert.Throws<CloudflareUnavailableException>(() => Read("Active"));
        // A reply that names another domain than the one asked for is refused, even with an expiry
        // present.
        Assert.Throws<CloudflareUnavailableException>(() => CloudflareDomainReader.Read(
            "GetRegistration", Example, new CloudflareRegistrationWire("other.com", "active", DateTimeOffset.UtcNow, true, "off", false)));
    }

    [Fact]
    public void Workflow_reader_refuses_a_state_that_disagrees_with_completed()
    {
        var expiry = new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero);
        // The workflow's expiry is taken from the registration nested in the reply.
        static CloudflareWorkflow Read(string state, bool? completed, DateTimeOffset? expiresAt = null) => CloudflareWorkflowReader.Read(
            "GetRegistrationStatus",
            new CloudflareWorkflowWire(state, completed, new(new("example.com", "active", expiresAt, true, "off", false))));

        // succeeded with completed true keeps the expiry, while action_required drops it.
        Assert.Equal(new CloudflareWorkflow(CloudflareWorkflowState.Succeeded, expiry), Read("succeeded", true, expiry));
        Assert.Equal(new CloudflareWorkflow(CloudflareWorkflowState.ActionRequired, null), Read("action_required", false, expiry));
        // blocked still counts as under way; failed does not.
        Assert.True(Read("blocked", false).IsUnderWay);
        Assert.False(Read("failed", true).IsUnderWay);
        // State and completed must agree: succeeded with false, pending with true and pending with
        // no flag are all refused, and so is the state queued.
        Assert.Throws<CloudflareUnavailableException>(() => Read("succeeded", false));
        Assert.Throws<CloudflareUnavailableException>(() => Read("pending", true));
        Assert.Throws<CloudflareUnavailableException>(() => Read("pending", null));
        Assert.Throws<CloudflareUnavailableException>(() => Read("queued", false));
    }

    [Fact]
    public void Transfer_check_reader_refuses_a_verdict_that_disagrees_with_its_reasons()
    {
        // Wraps one checked entry under an arbitrary key, giving it the name, the verdict and one
        // reason for each code.
        static CloudflareTransferCheck Read(string name, bool? transferable, params string[] codes) => CloudflareTransferCheckReader.Read(
            "CheckTransfer", Example, new CloudflareTransferCheckWire(new Dictionary<string, CloudflareTransferCheckedWire>
            {
                ["key"] = new(name, transferable, [.. codes.Select(code => new CloudflareTransferReasonWire(code))]),
            }));

        // The returned name is compared without regard to case.
        Assert.True(Read("Example.com", true).IsTransferable);
        // Reason codes map to CloudflareTransferReason values and keep their order.
        Assert.Equal([CloudflareTransferReason.DomainLocked, CloudflareTransferReason.InvalidAuthCode],
            Read("example.com", false, "domain_locked", "invalid_auth_code").Reasons);
        // Verdict and reasons must agree: transferable with a reason, refused without one, an
        // unknown code, another domain or a missing verdict each throw.
        Assert.Throws<CloudflareUnavailableException>(() => Read("example.com", true, "domain_locked"));
        Assert.Throws<CloudflareUnavailableException>(() => Read("example.com", false));
        Assert.Throws<CloudflareUnavailableException>(() => Read("example.com", false, "domain_gone"));
        Assert.Throws<CloudflareUnavailableException>(() => Read("other.com", true));
        Assert.Throws<CloudflareUnavailableException>(() => Read("example.com", null));
    }
}
