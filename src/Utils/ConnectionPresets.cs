/*
 * The branch and server presets the client starts with.
 */
using System;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace WinUI.Utils
{
    public static class ConnectionPresets
    {
        /// <summary>
        /// The settings' default AffiliateId.
        /// </summary>
        public static readonly Guid FenvaNorAffiliateId = new Guid("cb9ff5fb-df6d-4fc6-816a-82554280a8f2");

        private const int DefaultPort = 22133;

        private static readonly Regex HostAndPort = new Regex(@"^(?<host>[A-Za-z0-9.-]+)(:(?<port>\d{1,5}))?$");

        /// <summary>
        /// An http(s) URL is kept as it is; "host" or "host:port" becomes
        /// http://host:port/andro, 22133 when no port is given; anything else gives null.
        /// </summary>
        public static string NormalizeServerAddress(string address)
        {
            address = address?.Trim();
            if (string.IsNullOrEmpty(address))
                return null;

            if (Uri.TryCreate(address, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return address;

            var match = HostAndPort.Match(address);
            if (!match.Success)
                return null;
            var port = match.Groups["port"].Success ? match.Groups["port"].Value : DefaultPort.ToString();
            return "http://" + match.Groups["host"].Value + ":" + port + "/andro";
        }

        /// <summary>
        /// True when the machine's domain name contains "fenvanor".
        /// </summary>
        public static bool IsFenvaNorDomain()
        {
            try
            {
                var domain = IPGlobalProperties.GetIPGlobalProperties().DomainName ?? string.Empty;
                return domain.IndexOf("fenvanor", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch (NetworkInformationException)
            {
                return false;
            }
        }
    }
}
