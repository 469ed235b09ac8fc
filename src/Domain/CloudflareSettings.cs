using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>Reads the values the admin typed into the card.</summary>
internal static class CloudflareSettings
{
	/// <summary>The card's label for the account ID. Not a secret.</summary>
	public const string AccountIdKey = "api_username";

	/// <summary>The card's label for the API token. A secret.</summary>
	public const string ApiTokenKey = "api_key";

	/// <summary>The card's label for the toggle.</summary>
	public const string TestModeKey = "test_mode";

	/// <summary>The text the card's yes means.</summary>
	public const string TrueText = "true";

	/// <summary>
	/// Builds the connection the transport signs with.
	/// Key and Secret are left null.
	/// </summary>
	public static RegistrarConnection ToConnection(Func<string, string> read) =>
		new(
			read(AccountIdKey),
			read(ApiTokenKey),
			null,
			null,
			string.Equals(
				read(TestModeKey),
				TrueText,
				StringComparison.OrdinalIgnoreCase
			)
		);
}
