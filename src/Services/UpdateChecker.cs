/*
 * Looks up the newest published release, decides whether it is newer than the running assembly,
 * and downloads its zip with a SHA-256 check. CheckAsync reads the latest release JSON, picks the
 * archive and its .sha256 asset by name, accepts only https links on GiteaUrl's host, and returns
 * an UpdateInfo, or null when there is no newer release. DownloadAsync takes that UpdateInfo,
 * writes the file under a .partial name, compares its hash with Sha256 and only then moves it to
 * the target path. Failures surface as UpdateException, its subclass UpdateUnavailableException
 * for network problems, or OperationCanceledException for web requests cancelled through the
 * token.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WinUI.Services
{
    /// <summary>
    /// Информация о доступном обновлении.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Holds the release tag exactly as published, including any leading v, not a parsed
        /// version.
        /// </summary>
        public string Version { get; set; }

        public string DownloadUrl { get; set; }

        /// <summary>
        /// Контрольная сумма архива (SHA256, hex) — публикуется рядом с архивом.
        /// </summary>
        public string Sha256 { get; set; }
    }

    /// <summary>
    /// Бизнес-ошибка проверки/загрузки обновления (понятное пользователю сообщение).
    /// </summary>
    public class UpdateException : Exception
    {
        public UpdateException(string message) : base(message) { }

        public UpdateException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Сеть/сервер обновлений недоступны.
    /// </summary>
    public class UpdateUnavailableException : UpdateException
    {
        public UpdateUnavailableException(string message) : base(message) { }

        public UpdateUnavailableException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Проверка и загрузка обновлений через API Gitea (последний release проекта).
    /// Архив и его .sha256 лежат в Assets release.
    /// </summary>
    public static class UpdateChecker
    {
        private const string GiteaUrl = "https://git.vendor.example";
        private const string GiteaOwner = "vendor";
        private const string GiteaRepo = "ClientReleases";
        private const string AssetPrefix = "andrology-";

        /// <summary>
        /// Версия текущего клиента (major.minor.build из AssemblyVersion).
        /// </summary>
        private static readonly Version CurrentVersion;

        static UpdateChecker()
        {
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            CurrentVersion = new Version(assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build);
        }

        /// <summary>
        /// Проверяет наличие новой версии.
        /// Возвращает null, если обновлений нет.
        /// </summary>
        public static async Task<UpdateInfo> CheckAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                string latestUrl = GiteaUrl + "/api/v1/repos/" + GiteaOwner + "/" + GiteaRepo
                    + "/releases/latest";

                string releaseJson;
                using (var wc = new WebClient())
                using (cancellationToken.Register(wc.CancelAsync))
                {
                    var downloadTask = wc.DownloadStringTaskAsync(latestUrl);
                    // Races the download against a fixed 10-second delay. If the delay wins, the
                    // check fails as unavailable, unless the token is already cancelled, in which
                    // case ThrowIfCancellationRequested throws first.
                    var timeoutTask = Task.Delay(10000);
                    if (await Task.WhenAny(downloadTask, timeoutTask) != downloadTask)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        throw new UpdateUnavailableException("Сервер обновлений недоступен (превышено время ожидания).");
                    }

                    releaseJson = await downloadTask;
                }

                var release = JsonConvert.DeserializeObject<GiteaRelease>(releaseJson);
                // Each null return means no update: a missing tag, a tag that does not parse as a
                // version, or a version not above CurrentVersion.
                if (release?.TagName == null)
                    return null;

                Version latestVersion;
                // TrimStart removes every leading lowercase v, so v2.0.1 parses as 2.0.1. A tag
                // starting with an uppercase V fails TryParse and is treated as no update.
                if (!Version.TryParse(release.TagName.TrimStart('v'), out latestVersion))
                    return null;

                if (latestVersion <= CurrentVersion)
                    return null;

                // The expected name uses the tag unchanged, including its v, and names are matched
                // ignoring case. The checksum asset has the same name plus .sha256.
                string expectedAssetName = AssetPrefix + release.TagName + ".zip";
                var archiveAsset = release.Assets?
                    .FirstOrDefault(asset => string.Equals(asset.Name, expectedAssetName, StringComparison.OrdinalIgnoreCase));
                var checksumAsset = release.Assets?
                    .FirstOrDefault(asset => string.Equals(asset.Name,
                        expectedAssetName + ".sha256", StringComparison.OrdinalIgnoreCase));

                string downloadUrl = archiveAsset?.BrowserDownloadUrl;
                // A newer release without both links is an error, not a null result.
                if (string.IsNullOrEmpty(downloadUrl) || string.IsNullOrEmpty(checksumAsset?.BrowserDownloadUrl))
                    throw new UpdateException("Пакет обновления " + release.TagName + " не найден на сервере.");

                if (!IsTrustedDownloadUrl(downloadUrl) || !IsTrustedDownloadUrl(checksumAsset.BrowserDownloadUrl))
                    throw new UpdateException("Сервер вернул недоверенную ссылку на пакет обновления.");

                // SHA256 хранится в asset .sha256 как текст
                string sha256;
                using (var wc = new WebClient())
                using (cancellationToken.Register(wc.CancelAsync))
                    sha256 = (await wc.DownloadStringTaskAsync(checksumAsset.BrowserDownloadUrl)).Trim();

                // After trimming, the checksum text must be exactly 64 hex characters, so a file
                // holding the hash followed by a file name is rejected.
                if (sha256.Length != 64 || sha256.Any(character => !Uri.IsHexDigit(character)))
                    throw new UpdateException("Сервер вернул некорректную контрольную сумму обновления.");

                return new UpdateInfo
                {
                    Version = release.TagName,
                    DownloadUrl = downloadUrl,
                    Sha256 = sha256,
                };
            }
            catch (UpdateException)
            {
                // Rethrows the messages raised above unchanged; without this clause the final
                // catch would rewrap them in a generic message.
                throw;
            }
            catch (WebException ex) when (cancellationToken.IsCancellationRequested)
            {
                // With the token cancelled, the WebException comes from CancelAsync and is
                // reported as cancellation. The filter lets this clause run before the general
                // WebException clause.
                throw new OperationCanceledException("Проверка обновлений отменена пользователем.", ex, cancellationToken);
            }
            catch (WebException ex)
            {
                throw new UpdateUnavailableException("Сервер обновлений недоступен. Проверьте подключение к сети.", ex);
            }
            catch (JsonException ex)
            {
                throw new UpdateException("Сервер обновлений вернул некорректный ответ.", ex);
            }
            catch (Exception ex)
            {
                throw new UpdateException("Не удалось проверить обновления.", ex);
            }
        }

        /// <summary>
        /// Загружает пакет обновления с проверкой целостности: файл сохраняется под временным именем,
        /// SHA256 сверяется с эталоном (.sha256 из Assets); при неверной сумме файл удаляется.
        /// </summary>
        public static async Task DownloadAsync(UpdateInfo update, string destPath,
            IProgress<int> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Removes any leftover from an earlier attempt. destPath itself is not touched until
            // the hash matches.
            string partialPath = destPath + ".partial";
            TryDelete(partialPath);

            try
            {
                using (var wc = new WebClient())
                {
                    if (progress != null)
                    {
                        wc.DownloadProgressChanged += (sender, args) =>
                            progress.Report(args.ProgressPercentage);
                    }

                    using (cancellationToken.Register(wc.CancelAsync))
                        await wc.DownloadFileTaskAsync(update.DownloadUrl, partialPath);
                }
            }
            catch (WebException ex) when (cancellationToken.IsCancellationRequested)
            {
                // Both WebException paths delete the partial file before throwing; other exception
                // types pass through uncaught.
                TryDelete(partialPath);
                throw new OperationCanceledException("Загрузка обновления отменена пользователем.", ex, cancellationToken);
            }
            catch (WebException ex)
            {
                TryDelete(partialPath);
                throw new UpdateException("Не удалось загрузить пакет обновления: соединение с сервером прервано.", ex);
            }

            // ComputeSha256 yields uppercase hex while the published hash may be either case, so
            // the comparison ignores case. On a mismatch the file is deleted and nothing reaches
            // destPath.
            if (!string.Equals(ComputeSha256(partialPath), update.Sha256, StringComparison.OrdinalIgnoreCase))
            {
                TryDelete(partialPath);
                throw new UpdateException("Загруженный пакет обновления повреждён (контрольная сумма не совпадает).");
            }

            // File.Move fails when the destination exists, so any existing file at destPath is
            // deleted first.
            TryDelete(destPath);
            File.Move(partialPath, destPath);
        }

        /// <summary>
        /// Returns true only for absolute https URLs whose host equals the host of GiteaUrl.
        /// Relative or unparsable strings return false.
        /// </summary>
        private static bool IsTrustedDownloadUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                && string.Equals(uri.Host, new Uri(GiteaUrl).Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Hashes the file as a stream, then turns the 32 bytes into 64 uppercase hex characters by
        /// removing BitConverter's dashes.
        /// </summary>
        private static string ComputeSha256(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var sha256 = SHA256.Create())
            {
                return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Swallows every exception, so a failed delete never interrupts the caller and the file
        /// may still exist afterwards.
        /// </summary>
        private static void TryDelete(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Минимальная структура Gitea release API: тег, Assets (бинарные вложения).
        /// </summary>
        private class GiteaRelease
        {
            [JsonProperty("tag_name")]
            public string TagName { get; set; }

            [JsonProperty("assets")]
            public GiteaAsset[] Assets { get; set; }
        }

        /// <summary>
        /// Asset в Gitea release API (ссылка на скачивание = browser_download_url).
        /// </summary>
        private class GiteaAsset
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("browser_download_url")]
            public string BrowserDownloadUrl { get; set; }
        }
    }
}
