// Stand-in for the hosting panel's plug-in SDK (Hostpanel.Sdk), which ships with the panel program
// and is served by no registry: only the members this plug-in and its host use.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>Why the registrar refused a verb.</summary>
public enum RegistrarRefusalReason
{
    AccessDenied = 1,
    InvalidDomain,
    DomainUnavailable,
    DomainNotFound,
    NotFound,
    MissingContacts,
    TldNotSupported,
    ExtensionNotSupported,
    AuthCodeRequired,
    InvalidCredentials,
    TransferNotAllowed,
    InvalidCursor,
    RequestRejected,
}

/// <summary>Why a name is not available.</summary>
public enum RegistrarAvailabilityReason
{
    AlreadyRegistered = 1,
    Premium,
}

/// <summary>The DNS record types the panel manages.</summary>
public enum RegistrarDnsRecordType
{
    A = 1,
    AAAA,
    CAA,
    CNAME,
    MX,
    NS,
    TXT,
}

/// <summary>The answer of a connection test.</summary>
public enum PanelConnectionOutcome
{
    Connected = 1,
    NotConfigured,
    AccessDenied,
    NetworkError,
}

/// <summary>The health the plugins grid shows.</summary>
public enum PluginHealth
{
    Healthy = 1,
    Unhealthy,
}

/// <summary>How a plug-in's HTTP call failed.</summary>
public enum PluginHttpFault
{
    Unreachable = 1,
    TimedOut,
    TooLarge,
    RedirectedAway,
}
