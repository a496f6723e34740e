/*
 * Runs the real ClientBootstrapper.exe, copied from the test output folder, against a temporary
 * application folder and an update zip, then inspects what it left behind. Arguments follow the
 * order App uses, with the process id last. The run must exit with code 0 within a minute.
 * Afterwards the changed and added files from the zip must be in place, the zip must be gone and
 * the bootstrapper's own file must be untouched.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace WinUI.Tests
{
    /// <summary>
    /// Installing a downloaded update: App starts ClientBootstrapper.exe from the application
    /// folder with the zip, the folder, the main exe and its own process id, then quits.
    /// </summary>
    public class ClientBootstrapperTests : IDisposable
    {
        /// <summary>
        /// Unique for each test instance, so runs never share files; Dispose deletes it with
        /// everything inside.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "winui-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Disposing the writer closes the entry stream, which has to happen before the archive
        /// itself is closed.
        /// </summary>
        private static void Add(ZipArchive archive, string name, string text)
        {
            using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                writer.Write(text);
        }

        [Fact]
        public void UpdateIsUnpackedOverTheApplicationAndTheClientStartedAgain()
        {
            var app = Path.Combine(folder, "app");
            var zip = Path.Combine(folder, "update.zip");
            var bootstrapper = Path.Combine(app, "ClientBootstrapper.exe");
            Directory.CreateDirectory(app);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientBootstrapper.exe"), bootstrapper);
            // Stands for the client: started without arguments, it just ends.
            File.Copy(bootstrapper, Path.Combine(app, "WinUI.exe"));
            File.WriteAllText(Path.Combine(app, "changed.txt"), "old");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                Add(archive, "changed.txt", "new");
                Add(archive, "sub/added.txt", "added");
                // An entry with the bootstrapper's own name; the size check at the end shows it
                // was not written over the running exe.
                Add(archive, "ClientBootstrapper.exe", "refreshed by App already");
            }

            // The zip, the folder and the exe name are quoted so paths with spaces survive; the
            // process id goes last, unquoted, and here is int.MaxValue.
            var arguments = string.Format("\"{0}\" \"{1}\" \"{2}\" {3}", zip, app, "WinUI.exe", int.MaxValue);
            using (var process = Process.Start(new ProcessStartInfo(bootstrapper, arguments) { UseShellExecute = false }))
            {
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }

            Assert.Equal("new", File.ReadAllText(Path.Combine(app, "changed.txt")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(app, "sub", "added.txt")));
            // WinUI.exe was copied from the bootstrapper, so equal lengths show that the
            // bootstrapper file still has its original content.
            Assert.Equal(new FileInfo(Path.Combine(app, "WinUI.exe")).Length, new FileInfo(bootstrapper).Length);
            Assert.False(File.Exists(zip));
        }
    }
}
