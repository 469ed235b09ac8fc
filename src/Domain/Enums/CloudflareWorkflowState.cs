/*
 * Lists six workflow states; numbering from 1 leaves the default zero unnamed.
 */
namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

internal enum CloudflareWorkflowState
{
    Pending = 1,
    InProgress = 2,
    ActionRequired = 3,
    Blocked = 4,
    Succeeded = 5,
    Failed = 6
}
