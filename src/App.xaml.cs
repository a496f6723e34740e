/*
 * Starts the WPF client and checks for updates before the main application runs. OnStartup
 * registers the unhandled-exception logger, fills the Ninject kernel and the TinyMapper bindings,
 * picks the server URL from the first command-line argument and carries user settings forward
 * once. It then runs the update check behind an UpdateWindow. When an update exists, it downloads
 * the package to the temp folder, refreshes the updater executable from it, starts the updater and
 * shuts down. With no update, or after any update failure, it closes the window and continues to
 * base.OnStartup; the static properties hold the server URL, affiliate, current user and executors
 * that the windows share.
 */
using System.Diagnostics;
using System;
using System.IO;
using System.Windows;
using System.Runtime;
using Ninject;
using WinUI.Windows;
using Reports.ReportGenerator;
using System.IO.Compression;
using NLog;
using System.Linq;
using System.Threading;
using WinUI.Communication;
using WinUI.Models.EntityData;
using WinUI.Services;
using WinUI.Utils;
using System.Collections.Generic;
using Contracts.DataContracts.EntityData;
using Contracts.Requests;
using Nelibur.ObjectMapper;
using WinUI.Models;
using WinUI.ViewModel;
using WinUI.ViewModel.Administration;

namespace WinUI
{
    public partial class App : Application
    {
        /// <summary>
        /// UpdaterExe is both the updater started after a download and the entry name looked up
        /// inside the package; MainExe is the executable name handed to the updater.
        /// </summary>
        private const string UpdaterExe = "ClientBootstrapper.exe";
        private const string MainExe = "WinUI.exe";

        /// <summary>
        /// One kernel for the whole process, exposed through Kernel; the IReportGenerator binding
        /// exists only after InitDependencies runs in OnStartup.
        /// </summary>
        private static readonly IKernel kernel = new StandardKernel();
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public static UserModel CurrentUser { get; set; }
        public static List<UserModel> Executors { get; set; }
        /// <summary>
        /// Evaluated once when the class is first initialized; LoginWindow overwrites it with the
        /// affiliate chosen at login.
        /// </summary>
        public static Guid CurrentAffiliateId { get; set; } = ReadAffiliateFromSettings();
        /// <summary>
        /// Replaced at the start of OnStartup by ResolveStartupServerUrl, so this initializer only
        /// matters to code that reads it earlier.
        /// </summary>
        public static string ServerUrl { get; set; } = "http://192.168.1.16:22133/andro";

        public static IKernel Kernel
        {
            get { return kernel; }
        }

        /// <summary>
        /// Returns the configured AffiliateId when it is readable and not an empty Guid; an empty
        /// value or a read failure falls back to ConnectionPresets.FenvaNorAffiliateId, and only
        /// the failure is logged.
        /// </summary>
        private static Guid ReadAffiliateFromSettings()
        {
            try
            {
                var id = WinUI.Properties.Settings.Default.AffiliateId;
                if (id != Guid.Empty)
                    return id;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Failed to read AffiliateId from config. Using default affiliate.", ex);
            }

            return ConnectionPresets.FenvaNorAffiliateId;
        }

        /// <summary>
        /// Null or empty args give the default URL, and arguments after the first are ignored.
        /// "local", "localhost" or "test", in any case and trimmed, give the localhost endpoint.
        /// Anything else goes through ConnectionPresets.NormalizeServerAddress, and a null result
        /// logs a warning and falls back to the default.
        /// </summary>
        private static string ResolveStartupServerUrl(string[] args)
        {
            if (args != null && args.Length > 0)
            {
                // A null first element becomes an empty string, so Trim cannot throw.
                var argument = (args[0] ?? string.Empty).Trim();
                if (string.Equals(argument, "local", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(argument, "localhost", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(argument, "test", StringComparison.OrdinalIgnoreCase))
                {
                    return "http://localhost:22133/andro";
                }

                var fromArgument = ConnectionPresets.NormalizeServerAddress(argument);
                if (fromArgument != null)
                    return fromArgument;

                logger.Warn("Unrecognized server argument '" + argument + "'. Using the default server.");
            }

            return "http://192.168.1.16:22133/andro";
        }
        protected async override void OnStartup(StartupEventArgs e)
        {
            // Subscribed first so that failures in every later startup step are logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            InitDependencies();
            logger.Debug("AndrologyWin Starts!");

            ServerUrl = ResolveStartupServerUrl(e.Args);
            logger.Info("Server URL: " + ServerUrl);

            try
            {
                // Upgrade pulls settings from the previously installed version, and the
                // SettingsUpgraded flag saved right after stops it from repeating on later starts;
                // a failure is only logged and startup continues.
                if (!WinUI.Properties.Settings.Default.SettingsUpgraded)
                {
                    WinUI.Properties.Settings.Default.Upgrade();
                    WinUI.Properties.Settings.Default.SettingsUpgraded = true;
                    WinUI.Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Failed to carry over user settings from the previous version.", ex);
            }

            var updateWindow = new UpdateWindow();
            updateWindow.Show();

            var updateCts = new CancellationTokenSource();
            // The window's cancel request cancels the token shared by the check and the download,
            // and the resulting OperationCanceledException lands in the first catch below.
            updateWindow.CancelRequested += (sender, args) => updateCts.Cancel();

            try
            {
                // A null result means there is no newer version.
                var update = await UpdateChecker.CheckAsync(updateCts.Token);

                if (update != null)
                {
                    logger.Debug("Update available: " + update.Version + ". Downloading...");
                    updateWindow.SetStatus("Найдено обновление " + update.Version + ". Загрузка...");

                    // The Progress<int> is created on the UI thread, so the percentages reported
                    // during the download reach the window on that thread.
                    var progress = new Progress<int>(percent => updateWindow.SetProgress(percent));
                    // The file name carries the version; for example, version 2.3.1 gives
                    // andrology-2.3.1.zip in the temp folder.
                    var zipPath = Path.Combine(Path.GetTempPath(), "andrology-" + update.Version + ".zip");
                    await UpdateChecker.DownloadAsync(update, zipPath, progress, updateCts.Token);

                    var updaterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UpdaterExe);
                    // Throwing UpdateException routes this case to the general catch, which shows
                    // its message to the user.
                    if (!File.Exists(updaterPath))
                        throw new UpdateException("Не найден модуль обновления (ClientBootstrapper.exe).");

                    // Done before the updater starts, since a running executable file cannot be
                    // overwritten on Windows.
                    UpdateBootstrapperFromPackage(zipPath, updaterPath);

                    updateWindow.SetStatus("Установка обновления...");

                    // The trailing backslash is removed because in a quoted argument like "dir\"
                    // the standard Windows argument parser reads \" as an escaped quote.
                    var appDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                    // Passes the quoted package path, install folder and main executable name,
                    // then this process id unquoted.
                    var updaterArgs = string.Format("\"{0}\" \"{1}\" \"{2}\" {3}",
                        zipPath, appDir, MainExe, Process.GetCurrentProcess().Id);
                    Process.Start(updaterPath, updaterArgs);

                    // Returning after Shutdown skips base.OnStartup, so the installed version does
                    // not start while the updater runs.
                    Shutdown();
                    return;
                }

                updateWindow.ForceClose();
            }
            catch (OperationCanceledException)
            {
                logger.Info("Update cancelled by the user. Starting the installed version.");
                updateWindow.ForceClose();
            }
            catch (UpdateUnavailableException unavailable)
            {
                logger.Warn("Update server unavailable: " + unavailable.Message + " Starting the installed version.");
                updateWindow.ForceClose();
            }
            catch (Exception ex)
            {
                logger.ErrorException("Automatic update failed. Starting the installed version.", ex);

                // Only UpdateException messages reach the user; any other exception gets a generic
                // text and is detailed only in the log.
                var userMessage = ex is UpdateException updateException
                    ? "Ошибка обновления: " + updateException.Message
                    : "Ошибка обновления: не удалось установить обновление.";

                updateWindow.SetStatus("Приложение будет запущено без обновления.");
                updateWindow.ShowError(userMessage);
                // WaitForContinueAsync gets an 8-second limit; after it returns, the window closes
                // and the installed version starts.
                await updateWindow.WaitForContinueAsync(TimeSpan.FromSeconds(8));
                updateWindow.ForceClose();
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// Only logs the exception; an AppDomain handler cannot mark it handled, so the process
        /// still terminates.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            logger.Error(e.ExceptionObject);
        }

        /// <summary>
        /// Replaces the installed updater with the copy inside the package when the package has
        /// one. Extracting to a ".new" file first means a failed extraction leaves the installed
        /// file untouched, and any exception is logged while the old updater is kept.
        /// </summary>
        private static void UpdateBootstrapperFromPackage(string zipPath, string updaterPath)
        {
            try
            {
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    var entry = archive.GetEntry(UpdaterExe);
                    if (entry == null)
                    {
                        logger.Debug("Package does not contain ClientBootstrapper.exe; keeping the installed bootstrapper.");
                        return;
                    }

                    var staged = updaterPath + ".new";
                    // Overwrite is on so that a staging file left from an earlier attempt does not
                    // make extraction fail.
                    entry.ExtractToFile(staged, true);
                    File.Copy(staged, updaterPath, true);
                    File.Delete(staged);
                    logger.Debug("Bootstrapper updated from the package.");
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Failed to update the bootstrapper from the package. Keeping the installed one.", ex);
            }
        }

        /// <summary>
        /// Registers a single shared ReportGenerator instance and binds each mapping direction
        /// separately, so AffiliateDto to AffiliateModel is bound but the reverse is not.
        /// </summary>
        private void InitDependencies()
        {
            kernel.Bind<IReportGenerator>().ToConstant(new ReportGenerator());

            TinyMapper.Bind<AffiliateDto, AffiliateModel>();
            TinyMapper.Bind<AnalysisDto, AnalysisModel>();
            TinyMapper.Bind<AnalysisModel, AnalysisDto>();
            TinyMapper.Bind<DiagnosisDto, DiagnosisModel>();
            TinyMapper.Bind<DiagnosisModel, DiagnosisDto>();
            TinyMapper.Bind<DoctorDto, DoctorModel>();
            TinyMapper.Bind<DoctorModel, DoctorDto>();
            TinyMapper.Bind<PatientDto, PatientModel>();
            TinyMapper.Bind<PatientModel, PatientDto>();
            TinyMapper.Bind<PatientViewModel, SearchPatientsRequest>();
            TinyMapper.Bind<PriceListItemDto, PriceListModel>();
            TinyMapper.Bind<PriceListModel, PriceListItemDto>();
            TinyMapper.Bind<ResearchDto, ResearchModel>();
            TinyMapper.Bind<ResearchModel, ResearchDto>();
            TinyMapper.Bind<UserDto, UserModel>();
            TinyMapper.Bind<UserModel, UserDto>();
            TinyMapper.Bind<UserModel, UserLoginModel>();
            TinyMapper.Bind<UserModel, UserViewModel>();
            TinyMapper.Bind<UserViewModel, UserModel>();
        }

        public static WinUI.Windows.MainWindow TheMainWindow { get; set; }
    }
}
