using System.Globalization;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>
    /// Turning Cloudflare's pricing into a host's.
    ///
    /// Amounts are read in the invariant culture rather than whatever locale the host happens to
    /// run under.
    /// </summary>
    internal static class CloudflarePricing
    {
        /// <summary>The length of a currency code — three letters.</summary>
        private const int CurrencyLength = 3;

        /// <summary>
        /// The price for a name, or <c>null</c> when the amounts do not support one.
        ///
        /// A renewal price is optional; when none is given the price carries no renewal amount.
        /// An amount that is not a number yields no price rather than a zero.
        /// </summary>
        public static RegistrarPremiumPrice? TryRead(string? currency, string? registration, string? renewal)
        {
            // Any three ASCII letters pass, in either case. The code is upper-cased on output, not
            // checked against a list of currencies.
            if (currency is null || currency.Length != CurrencyLength || !currency.All(char.IsAsciiLetter))
            {
                return null;
            }

            if (Amount(registration) is not { } registrationPrice)
            {
                return null;
            }

            // An absent renewal still gives a price. A renewal that is present but unreadable
            // gives no price at all.
            if (renewal is null)
            {
                return new RegistrarPremiumPrice(currency.ToUpperInvariant(), registrationPrice);
            }

            return Amount(renewal) is { } renewalPrice
                ? new RegistrarPremiumPrice(currency.ToUpperInvariant(), registrationPrice, renewalPrice)
                : null;
        }

        private static decimal? Amount(string? text)
        {
            // Only a decimal point is allowed. A sign, thousands separator, padding or exponent
            // fails, so "12.50" reads but "-1", "1,000" and " 5" do not.
            return decimal.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var amount)
                ? amount
                : null;
        }
    }
}
