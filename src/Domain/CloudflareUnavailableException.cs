using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// Cloudflare gave nothing usable for an operation.
/// </summary>
internal sealed class CloudflareUnavailableException : RegistrarUnavailableException
{
	public CloudflareUnavailableException(
		string operation,
		CloudflareFailureKind kind,
		int? status = null,
		string? detail = null
	)
		: base(Describe(operation, kind, status, detail)) => Kind = kind;

	/// <summary>How it failed.</summary>
	public CloudflareFailureKind Kind { get; }

	/// <summary>Builds a failure none of the known ways explains, naming what it was.</summary>
	public static CloudflareUnavailableException Unexpected(
		string operation,
		string detail,
		int? status = null
	) => new(operation, CloudflareFailureKind.Unexpected, status, detail);

	private static string Describe(
		string operation,
		CloudflareFailureKind kind,
		int? status,
		string? detail
	)
	{
		// For example, operation "renew", kind Unexpected, status 502 and detail "empty body" give
		// "Cloudflare gave no usable answer to renew: Unexpected, HTTP 502, empty body."
		var message =
			$"Cloudflare gave no usable answer to {operation}: {kind}";
		if (status is { } code)
		{
			message += $", HTTP {code}";
		}

		// Both branches close the message with a single period.
		if (detail is not null)
		{
			return message + ", " + detail + ".";
		}

		return message + ".";
	}
}
