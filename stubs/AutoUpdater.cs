// Stand-in for the Autoupdater.NET.Official package (AutoUpdaterDotNET), which no registry here
// serves. It holds only the members ObneRel calls, written from those callers.
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }

        /// <summary>The newest version that the version XML names.</summary>
        public string? CurrentVersion { get; set; }

        public string? DownloadURL { get; set; }
    }

    public static class AutoUpdater
    {
        public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

        /// <summary>Raised off the UI thread with the result of each check.</summary>
        public static event CheckForUpdateEventHandler? CheckForUpdateEvent;

        /// <summary>When true, a failed check is shown to the user.</summary>
        public static bool ReportErrors { get; set; }

        /// <summary>
        /// Reads the version XML (&lt;item&gt;&lt;version&gt;…&lt;/version&gt;&lt;url&gt;…&lt;/url&gt;&lt;/item&gt;) at the url
        /// off the UI thread and compares its version with the entry assembly's. With a handler of
        /// CheckForUpdateEvent the handler gets the result; with none, a newer version is offered and
        /// its url opened.
        /// </summary>
        public static void Start(string url)
        {
            var installed = Assembly.GetEntryAssembly()?.GetName().Version;
            Task.Run(async () =>
            {
                try
                {
                    using var client = new HttpClient();
                    var item = XDocument.Parse(await client.GetStringAsync(url)).Root!;
                    var args = new UpdateInfoEventArgs
                    {
                        CurrentVersion = (string?)item.Element("version"),
                        DownloadURL = (string?)item.Element("url"),
                    };
                    args.IsUpdateAvailable = Version.TryParse(args.CurrentVersion, out var latest) && installed is not null && latest > installed;

                    var handler = CheckForUpdateEvent;
                    if (handler is not null)
                        handler(args);
                    else if (args.IsUpdateAvailable)
                        Application.Current.Dispatcher.Invoke(() => Offer(args));
                }
                catch (Exception ex)
                {
                    if (ReportErrors)
                        Application.Current.Dispatcher.Invoke(() => MessageBox.Show(ex.Message, "更新の確認", MessageBoxButton.OK, MessageBoxImage.Error));
                }
            });
        }

        private static void Offer(UpdateInfoEventArgs args)
        {
            var answer = MessageBox.Show($"新しいバージョン（{args.CurrentVersion}）が利用可能です。ダウンロードしますか？",
                "更新", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (answer == MessageBoxResult.Yes && !string.IsNullOrEmpty(args.DownloadURL))
                Process.Start(new ProcessStartInfo(args.DownloadURL) { UseShellExecute = true });
        }
    }
}
