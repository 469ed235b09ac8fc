using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>
    /// The operation names this gateway reports in its logs and its <c>RegistrarUnavailableException</c>s.
    ///
    /// One constant rather than a repeated string so that the reported operation can never
    /// drift away from the verb the request actually made.
    /// </summary>
    internal static class CloudflareOperations
    {
        /// <summary>
        /// nameof makes each value the constant's own identifier. Renaming a constant therefore
        /// also changes the operation text reported in logs and errors.
        /// </summary>
        public const string GetRegistration = nameof(GetRegistration);

        public const string CheckAvailability = nameof(CheckAvailability);

        public const string Register = nameof(Register);

        public const string CheckTransfer = nameof(CheckTransfer);

        public const string TransferIn = nameof(TransferIn);

        public const string SetAutoRenew = nameof(SetAutoRenew);

        /// <summary>
        /// StatusOf returns this and the next two. A new workflow kind needs its own constant here
        /// and an arm in StatusOf, or StatusOf throws for it.
        /// </summary>
        public const string GetRegistrationStatus = nameof(GetRegistrationStatus);

        public const string GetTransferStatus = nameof(GetTransferStatus);

        public const string GetUpdateStatus = nameof(GetUpdateStatus);

        public const string GetExtension = nameof(GetExtension);

        public const string ListRegistrations = nameof(ListRegistrations);

        public const string SearchDomains = nameof(SearchDomains);

        public const string GetZone = nameof(GetZone);

        public const string GetRecords = nameof(GetRecords);

        public const string GetDnssec = nameof(GetDnssec);

        public const string DisableDnssec = nameof(DisableDnssec);

        public const string AddRecord = nameof(AddRecord);

        public const string UpdateRecord = nameof(UpdateRecord);

        public const string DeleteRecord = nameof(DeleteRecord);

        /// <summary>
        /// The status read for a kind of workflow — registration, transfer, or update.
        /// </summary>
        public static string StatusOf(CloudflareWorkflowKind kind) => kind switch
        {
            CloudflareWorkflowKind.Registration => GetRegistrationStatus,
            CloudflareWorkflowKind.Transfer => GetTransferStatus,
            CloudflareWorkflowKind.Update => GetUpdateStatus,
            _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, "Not a kind of workflow.")
        };
    }
}
