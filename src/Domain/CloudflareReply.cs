using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// An answer with nothing to read: the call was accepted or refused.
/// </summary>
internal sealed class CloudflareReply
{
	/// <summary>
	/// Private, so only Accepted and Refused can build one, and every acceptance shares the single
	/// Accepted instance.
	/// </summary>
	private CloudflareReply(CloudflareRefusal? refusal) =>
		Refusal = refusal;

	/// <summary>Why the call was refused, or null when it was accepted.</summary>
	public CloudflareRefusal? Refusal { get; }

	/// <summary>The account accepted it.</summary>
	public static readonly CloudflareReply Accepted = new(null);

	/// <summary>The account refused it, with the word for why.</summary>
	public static CloudflareReply Refused(CloudflareRefusal refusal) => new(refusal);
}

/// <summary>
/// An answer that carries a value when accepted, or the reason it was refused.
/// </summary>
internal sealed class CloudflareReply<T> where T : class
{
	/// <summary>
	/// Null here marks a refusal, and Value throws on null rather than return a missing answer.
	/// </summary>
	private readonly T? _value;

	/// <summary>
	/// Private, so only Answered and Refused can build one: Answered sets the value and Refused
	/// sets the refusal.
	/// </summary>
	private CloudflareReply(T? value, CloudflareRefusal? refusal)
	{
		_value = value;
		Refusal = refusal;
	}

	/// <summary>Why the call was refused, or null when it was answered.</summary>
	public CloudflareRefusal? Refusal { get; }

	/// <summary>What the account answered with. Reading it after a refusal throws.</summary>
	public T Value =>
		_value ?? throw new InvalidOperationException(
			"A refused call read nothing."
		);

	/// <summary>The account answered, with the answer.</summary>
	public static CloudflareReply<T> Answered(T value) => new(value, null);

	/// <summary>The account refused it, with the word for why.</summary>
	public static CloudflareReply<T> Refused(CloudflareRefusal refusal) =>
		new(null, refusal);
}
