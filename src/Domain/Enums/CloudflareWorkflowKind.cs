/*
 * Names the three registrar workflow kinds; numbering from 1 leaves zero unnamed.
 */
namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

internal enum CloudflareWorkflowKind
{
    Registration = 1,
    Transfer = 2,
    Update = 3
}
