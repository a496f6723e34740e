// ClientBootstrapper: the updater started by the client after it has downloaded an update.
// Usage: ClientBootstrapper.exe "<zip path>" "<application folder>" "<main exe name>" <process id>
// Waits for the client process to exit, extracts the zip over the application folder,
// deletes the zip and starts the main exe again.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace ClientBootstrapper
{
    internal static class Program
    {
        private const int WaitTimeoutMs = 60000;

        private static int Main(string[] args)
        {
            int processId;
            if (args.Length != 4 || !int.TryParse(args[3], out processId))
            {
                Console.Error.WriteLine("Usage: ClientBootstrapper.exe \"<zip path>\" \"<application folder>\" \"<main exe name>\" <process id>");
                return 1;
            }

            var zipPath = args[0];
            var appDir = Path.GetFullPath(args[1]);
            var mainExe = Path.Combine(appDir, args[2]);

            try
            {
                WaitForExit(processId);
                Extract(zipPath, appDir);
                File.Delete(zipPath);
                Process.Start(new ProcessStartInfo(mainExe)
                {
                    WorkingDirectory = appDir,
                    UseShellExecute = false
                });
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Update failed: " + ex.Message);
                return 2;
            }
        }

        private static void WaitForExit(int processId)
        {
            try
            {
                using (var process = Process.GetProcessById(processId))
                {
                    // Poll rather than WaitForExit: it also works for a process that is not our child.
                    var watch = Stopwatch.StartNew();
                    while (!process.HasExited && watch.ElapsedMilliseconds < WaitTimeoutMs)
                        Thread.Sleep(200);
                }
            }
            catch (ArgumentException)
            {
                // No such process: it has already exited.
            }
            catch (InvalidOperationException)
            {
                // The process exited while we were looking at it.
            }
        }

        private static void Extract(string zipPath, string appDir)
        {
            var ownExe = Path.GetFileName(Assembly.GetEntryAssembly().Location);

            using (var archive = ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries)
                {
                    if (string.IsNullOrEmpty(entry.Name)
                        || string.Equals(entry.Name, ownExe, StringComparison.OrdinalIgnoreCase))
                        continue;

                    var target = Path.Combine(appDir, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
