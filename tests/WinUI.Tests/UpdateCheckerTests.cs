/*
 * Checks UpdateChecker using file: URLs, so no server is needed. DownloadAsync must replace the
 * target file only when the package's SHA-256 matches. Any failure must surface as
 * UpdateException, leaving no target + ".partial" file behind. CheckAsync must report an
 * unreachable server as UpdateUnavailableException and a cancelled token as
 * OperationCanceledException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using WinUI.Services;
using Xunit;

namespace WinUI.Tests
{
    /// <summary>
    /// The update step of the start: the package is downloaded and kept only when its sum fits.
    /// </summary>
    public class UpdateCheckerTests : IDisposable
    {
        /// <summary>
        /// Unique for each test instance; the constructor creates it with the package inside and
        /// Dispose deletes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "winui-tests-" + Guid.NewGuid().ToString("N"));

        private readonly string package;

        private readonly string target;

        public UpdateCheckerTests()
        {
            Directory.CreateDirectory(folder);
            package = Path.Combine(folder, "package.zip");
            target = Path.Combine(folder, "downloaded.zip");
            File.WriteAllText(package, "update package");
        }

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// The local path becomes a file: URI, so DownloadAsync reads the package without any
        /// network.
        /// </summary>
        private UpdateInfo Update(string sha256, string path = null) => new UpdateInfo
        {
            Version = "9.9.9",
            DownloadUrl = new Uri(path ?? package).AbsoluteUri,
            Sha256 = sha256
        };

        /// <summary>
        /// Lowercase hex without dashes, the form the tests pass as UpdateInfo.Sha256.
        /// </summary>
        private string Sum()
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(package))).Replace("-", "").ToLowerInvariant();
        }

        [Fact]
        public async Task VerifiedPackageIsKeptUnderItsName()
        {
            // An older file under the target name must be replaced, not kept.
            File.WriteAllText(target, "older download");

            await UpdateChecker.DownloadAsync(Update(Sum()), target);

            Assert.Equal("update package", File.ReadAllText(target));
            Assert.False(File.Exists(target + ".partial"));
        }

        [Fact]
        public async Task PackageWithAnotherSumIsDeleted()
        {
            // A 64-character sum that differs from the package's: the download is rejected, and
            // nothing remains under either name.
            await Assert.ThrowsAsync<UpdateException>(() => UpdateChecker.DownloadAsync(Update(new string('0', 64)), target));

            Assert.False(File.Exists(target));
            Assert.False(File.Exists(target + ".partial"));
        }

        [Fact]
        public async Task BrokenDownloadIsAnUpdateError()
        {
            var error = await Assert.ThrowsAsync<UpdateException>(() =>
                UpdateChecker.DownloadAsync(Update(Sum(), Path.Combine(folder, "missing.zip")), target));

            // A missing file counts as a download error, not as the unavailable case that lets the
            // installed version start.
            Assert.IsNotType<UpdateUnavailableException>(error);
            Assert.False(File.Exists(target + ".partial"));
        }

        [Fact]
        public async Task UnreachableUpdateServerLetsTheInstalledVersionStart()
        {
            await Assert.ThrowsAsync<UpdateUnavailableException>(() => UpdateChecker.CheckAsync());
        }

        [Fact]
        public async Task CancelledCheckIsReportedAsCancellation()
        {
            // ThrowsAnyAsync also accepts subclasses of OperationCanceledException, such as
            // TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => UpdateChecker.CheckAsync(new CancellationToken(true)));
        }
    }
}
