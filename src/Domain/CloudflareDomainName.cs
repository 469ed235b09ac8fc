namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>
    /// A domain name that can register or transfer — stored in its normalised form.
    /// </summary>
    internal sealed record CloudflareDomainName(string Name)
    {
        /// <summary>
        /// This is matched by ordinal comparison, which relies on TryParse having lowercased the
        /// name. A name built directly in upper case would be treated as needing a code.
        /// </summary>
        private const string UkSuffix = ".uk";
        private const char Dot = '.';

        /// <summary>The extension — everything after the first label, <c>co.uk</c> for a
        /// <c>.co.uk</c> domain.</summary>
        public string Extension
        {
            get
            {
                // With no dot, IndexOf gives -1 and the whole name comes back. For "example.co.uk"
                // the first dot is at 7, so the extension is "co.uk".
                var label = Name.IndexOf(Dot, StringComparison.Ordinal) + 1;
                return Name[label..];
            }
        }

        /// <summary>
        /// True when registering or transferring the domain needs an EPP code — every domain but
        /// those under <c>.uk</c>.
        /// </summary>
        public bool TakesAuthCode => !Name.EndsWith(UkSuffix, StringComparison.Ordinal);

        /// <summary>
        /// Normalises text into a checked domain name, or returns <c>null</c> when it is not one.
        /// Trailing dots, padding and case are stripped and folded, because users write domains
        /// every way.
        /// </summary>
        public static CloudflareDomainName? TryParse(string? text)
        {
            var name = CloudflareHostName.Normalize(text);
            return name is null ? null : new CloudflareDomainName(name);
        }
    }
}
