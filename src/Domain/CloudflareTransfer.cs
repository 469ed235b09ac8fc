using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// Starts a transfer of a name, with the auth code its present registrar issued.
/// </summary>
internal sealed record CloudflareTransfer(
	CloudflareDomainName Domain,
	string AuthCode,
	bool Privacy,
	RegistrarContact Contact
)
{
	/// <summary>Keeps the code out of logs: the generated text would otherwise render it verbatim.</summary>
	public override string ToString()
	{
		// Any member added to the record must be appended here too, or it will not print.
		var builder = new System.Text.StringBuilder();
		builder.Append("CloudflareTransfer").Append(" { ");
		builder.Append("Domain = ").Append(Domain);
		// The code always prints as three asterisks, so neither its text nor its length shows.
		builder.Append(", AuthCode = ").Append("***");
		builder.Append(", Privacy = ").Append(Privacy);
		builder.Append(", Contact = ").Append(Contact);
		builder.Append(" }");
		return builder.ToString();
	}
}
