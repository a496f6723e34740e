/*
 * Checks how NormalizeServerAddress turns the first argument into a server URL. A full https URL
 * is kept as it is, and a bare host is trimmed and given http, port 22133 and the /andro path. A
 * host with a port keeps that port. Another scheme, a space inside the host or an empty string
 * gives null.
 */
using WinUI.Utils;
using Xunit;

namespace WinUI.Tests
{
    /// <summary>
    /// The server the client starts against, from its first argument.
    /// </summary>
    public class ConnectionPresetsTests
    {
        [Theory]
        [InlineData("https://lab.example:8443/andro", "https://lab.example:8443/andro")]
        [InlineData(" lab-server ", "http://lab-server:22133/andro")]
        [InlineData("lab.example:9000", "http://lab.example:9000/andro")]
        [InlineData("ftp://lab.example", null)]
        [InlineData("lab server", null)]
        [InlineData("", null)]
        public void ServerArgumentBecomesTheServerUrl(string argument, string expected)
        {
            Assert.Equal(expected, ConnectionPresets.NormalizeServerAddress(argument));
        }
    }
}
