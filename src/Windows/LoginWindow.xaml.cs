/*
 * Login window that loads the affiliate list from the server after the window appears. It selects
 * a preferred entry, or shows a single fallback affiliate when the fetch fails or returns nothing.
 * Login sets App.CurrentAffiliateId and asks for confirmation when the chosen affiliate differs
 * from the preferred one. On success it stores the choice, maps the user into App.CurrentUser and
 * opens MainWindow. The title and a banner show the version, the selected affiliate and whether a
 * non-default server is in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Nelibur.ObjectMapper;
using WinUI.Communication;
using WinUI.Models.EntityData;
using WinUI.Properties;
using WinUI.Utils;

namespace WinUI.Windows
{
    public partial class LoginWindow
    {
        /// <summary>
        /// Stays false until the first load attempt finishes, so selection changes made while the
        /// combo box is being filled do not retitle the window; the finally block then updates the
        /// title once.
        /// </summary>
        private bool affiliateInitialized;

        public LoginWindow()
        {
            InitializeComponent();
            ShowTestBannerIfNeeded();
            UpdateTitle();

            // The first fetch waits for Loaded and passes false, so a failure here shows the
            // fallback entry without a popup.
            Loaded += async (sender, args) =>
            {
                await TryLoadAffiliatesAsync(false);
            };
        }

        private void ShowTestBannerIfNeeded()
        {
            // The banner stays hidden only for the default server URL, compared
            // case-insensitively; any other URL, including localhost, shows it along with the URL.
            if (string.Equals(App.ServerUrl, "http://192.168.1.16:22133/andro", StringComparison.OrdinalIgnoreCase))
                return;

            TextTestBanner.Text = "Т Е С Т — " + App.ServerUrl;
            TestBanner.Visibility = Visibility.Visible;
        }

        private async Task TryLoadAffiliatesAsync(bool userInitiated)
        {
            // Both buttons stay disabled while loading, so loads cannot overlap and login cannot
            // use a half-filled list; finally re-enables them whatever the outcome.
            BtnLoadAffiliates.IsEnabled = false;
            BtnLogin.IsEnabled = false;

            try
            {
                ServerConnector.ResetClient();
                // The blocking fetch runs on a thread-pool thread, and the await resumes on the UI
                // thread, where the combo box can be set.
                var affiliates = await Task.Run(() => ServerConnector.GetAllAffiliates());

                // An empty list counts as a failure, so the catch supplies the fallback entry.
                if (affiliates == null || affiliates.Count == 0)
                    throw new InvalidOperationException("Сервер вернул пустой список филиалов.");

                ComboAffiliate.ItemsSource = affiliates;
                SelectAffiliate(GetPreferredAffiliateId(affiliates));
            }
            catch (Exception ex)
            {
                // The fallback list holds exactly one entry, so index 0 is always valid.
                ComboAffiliate.ItemsSource = new[] { GetFallbackAffiliate() };
                ComboAffiliate.SelectedIndex = 0;

                if (userInitiated)
                {
                    PopupMessageManager.Warning(
                        "Не удалось загрузить список филиалов с сервера «" + App.ServerUrl + "».\n" + ex.Message);
                }
            }
            finally
            {
                affiliateInitialized = true;
                UpdateTitle();
                BtnLoadAffiliates.IsEnabled = true;
                BtnLogin.IsEnabled = true;
            }
        }

        /// <summary>
        /// Uses the affiliate saved after the last successful login when both its id and name are
        /// set; otherwise, or on any settings error, it returns the preset id with a fixed name.
        /// </summary>
        private static AffiliateModel GetFallbackAffiliate()
        {
            try
            {
                var lastId = Settings.Default.LastAffiliateId;
                var lastName = Settings.Default.LastAffiliateName;
                if (lastId != Guid.Empty && !string.IsNullOrWhiteSpace(lastName))
                    return new AffiliateModel { Id = lastId, Name = lastName };
            }
            catch
            {
            }

            return new AffiliateModel
            {
                Id = ConnectionPresets.FenvaNorAffiliateId,
                Name = "TelbeLix"
            };
        }

        /// <summary>
        /// The saved last id and the configured id count only if they appear in the fetched list.
        /// For example, if the saved id is absent but the configured one is present, the configured
        /// id wins. The final fallback may return an id that is not in the list, and
        /// SelectAffiliate then picks the first entry.
        /// </summary>
        private static Guid GetPreferredAffiliateId(List<AffiliateModel> affiliates)
        {
            if (ConnectionPresets.IsFenvaNorDomain())
            {
                var fenvaNor = FindFenvaNor(affiliates);
                return fenvaNor != null ? fenvaNor.Id : ConnectionPresets.FenvaNorAffiliateId;
            }

            try
            {
                var last = Settings.Default.LastAffiliateId;
                if (last != Guid.Empty && affiliates.Any(x => x.Id == last))
                    return last;
            }
            catch
            {
            }

            try
            {
                var configured = Settings.Default.AffiliateId;
                if (configured != Guid.Empty && affiliates.Any(x => x.Id == configured))
                    return configured;
            }
            catch
            {
            }

            var fenvaNorFallback = FindFenvaNor(affiliates);
            return fenvaNorFallback != null ? fenvaNorFallback.Id : ConnectionPresets.FenvaNorAffiliateId;
        }

        /// <summary>
        /// Matches by the preset id first, then by a case-insensitive substring match of either
        /// literal in the name; entries with a null name are skipped.
        /// </summary>
        private static AffiliateModel FindFenvaNor(List<AffiliateModel> affiliates)
        {
            var byConfiguredId = affiliates.FirstOrDefault(x => x.Id == ConnectionPresets.FenvaNorAffiliateId);
            if (byConfiguredId != null)
                return byConfiguredId;

            return affiliates.FirstOrDefault(x =>
                x.Name != null &&
                (x.Name.IndexOf("telbelix", StringComparison.OrdinalIgnoreCase) >= 0 ||
                 x.Name.IndexOf("fenvanor", StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// With no id match the first item is selected, and an empty combo box keeps its current
        /// selection.
        /// </summary>
        private void SelectAffiliate(Guid affiliateId)
        {
            foreach (var item in ComboAffiliate.Items)
            {
                if (item is AffiliateModel x && x.Id == affiliateId)
                {
                    ComboAffiliate.SelectedItem = x;
                    return;
                }
            }

            if (ComboAffiliate.Items.Count > 0)
                ComboAffiliate.SelectedIndex = 0;
        }

        private AffiliateModel SelectedAffiliate => ComboAffiliate.SelectedItem as AffiliateModel;

        /// <summary>
        /// Returns true without asking when nothing is selected or the selection is the preferred
        /// affiliate; otherwise it asks, with No as the default button.
        /// </summary>
        private bool ConfirmAffiliateChangeIfNeeded()
        {
            // The cast holds because both lists assigned in TryLoadAffiliatesAsync contain only
            // AffiliateModel items.
            var affiliates = ComboAffiliate.Items.Cast<AffiliateModel>().ToList();
            var preferredId = GetPreferredAffiliateId(affiliates);
            var selected = SelectedAffiliate;
            if (selected == null || selected.Id == preferredId)
                return true;

            // Falls back to the fixed name when the preferred id is not in the list.
            var preferredName = affiliates.FirstOrDefault(x => x.Id == preferredId)?.Name ?? "TelbeLix";
            var result = MessageBox.Show(this,
                "Вы меняете филиал с «" + preferredName + "» на «" + selected.Name + "».\n\n"
                + "Данные будут записываться в выбранный филиал. Продолжить?",
                "Смена филиала",
                MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation,
                MessageBoxResult.No);

            return result == MessageBoxResult.Yes;
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            var selected = SelectedAffiliate;
            // An empty id blocks login just like a missing selection.
            if (selected == null || selected.Id == Guid.Empty)
            {
                PopupMessageManager.Warning("Не выбран филиал. Загрузите список филиалов с сервера.");
                return;
            }

            if (!ConfirmAffiliateChangeIfNeeded())
                return;

            BtnLogin.IsEnabled = false;

            try
            {
                // The affiliate is set before the client reset and the login call, and it is not
                // restored if authentication fails.
                App.CurrentAffiliateId = selected.Id;
                ServerConnector.ResetClient();

                // Runs synchronously on the UI thread, and any exception it raises is reported
                // with the server URL in the catch.
                var result = ServerConnector.LoginUser(TextLogin.Text, TextPassword.Password);
                if (!result.IsAuthenticated)
                {
                    PopupMessageManager.Warning("Неверное сочетание логин/пароль");
                    return;
                }

                App.CurrentUser = TinyMapper.Map<UserModel>(result.User);
                // Saved only after successful authentication; GetFallbackAffiliate and
                // GetPreferredAffiliateId read it on the next start.
                SaveLastChoice(selected);

                new MainWindow().Show();
                Close();
            }
            catch (Exception exception)
            {
                PopupMessageManager.Warning(
                    "Не удалось подключиться к серверу «" + App.ServerUrl + "».\n" + exception.Message);
            }
            finally
            {
                BtnLogin.IsEnabled = true;
            }
        }

        private async void BtnLoadAffiliates_Click(object sender, RoutedEventArgs e)
        {
            await TryLoadAffiliatesAsync(true);
        }

        /// <summary>
        /// Any error while saving is swallowed, so it never blocks a completed login.
        /// </summary>
        private void SaveLastChoice(AffiliateModel affiliate)
        {
            try
            {
                Settings.Default.LastAffiliateId = affiliate.Id;
                Settings.Default.LastAffiliateName = affiliate.Name;
                Settings.Default.Save();
            }
            catch
            {
            }
        }

        private void TextPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            TextPassword.SelectAll();
        }

        private void ComboAffiliate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (affiliateInitialized)
                UpdateTitle();
        }

        private void UpdateTitle()
        {
            var version = GetAppVersion();
            // Uses the same default-URL comparison as the banner.
            var testMode = string.Equals(App.ServerUrl, "http://192.168.1.16:22133/andro", StringComparison.OrdinalIgnoreCase) ? string.Empty : " — ТЕСТОВЫЙ СЕРВЕР";
            var affiliateName = SelectedAffiliate?.Name;
            Title = string.IsNullOrEmpty(affiliateName)
                ? "Введите логин и пароль — v" + version + testMode
                : "Введите логин и пароль — филиал: " + affiliateName + " — v" + version + testMode;
        }

        private static string GetAppVersion()
        {
            var v = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build);
        }
    }
}
