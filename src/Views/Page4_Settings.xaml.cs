using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AutoUpdaterDotNET;

namespace ObneRel.Views
{
    public partial class Page4_Settings : Page
    {
        public Page4_Settings()
        {
            InitializeComponent();
            var viewModel = new ObneRel.ViewModels.Page4_SettingsViewModel();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// 設定項目の以下を読み込む
        /// ユーザー情報
        /// システムのアップデートに関する管理
        /// </summary>
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // 更新の有無を確認
            AutoUpdater.Start("https://updates.example/App/ObneRel/Version.xml");
            // The page is kept and loaded again on each visit, so the handler is removed before it
            // is added: it stays added once, and the download button's removal takes it off.
            AutoUpdater.CheckForUpdateEvent -= OnCheckForUpdate;
            AutoUpdater.CheckForUpdateEvent += OnCheckForUpdate;

            // バージョン情報を Txt_Version に表示
            // AssemblyからVersion情報を取得してバージョン情報を表示
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // The build date comes from the write time of ObneRel.exe in the base directory; if
            // the file is missing, FileInfo reports a placeholder time instead of throwing.
            FileInfo fi = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ObneRel.exe"));
            Txt_Version.Text = $"Ver: {version}（Build: {fi.LastWriteTime:yyyy/MM/dd}）";
        }

        /// <summary>
        /// ダウンロードボタン
        /// </summary>
        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            // 「設定」項目の通知マークを消す
            var page = ((ViewModels.MainViewModel)System.Windows.Application.Current.MainWindow.DataContext).Pages.FirstOrDefault(p => p.Name == "設定");
            if (page != null)
            {
                page.Notification = null;
            }

            // 更新確認のイベントを解除して、エラー表示ありで更新を開始
            AutoUpdater.CheckForUpdateEvent -= OnCheckForUpdate;
            AutoUpdater.ReportErrors = true;
            AutoUpdater.Start("https://updates.example/App/ObneRel/Version.xml");
        }

        /// <summary>
        /// 最新バージョンを検査
        /// </summary>
        private void OnCheckForUpdate(UpdateInfoEventArgs args)
        {
            if (args != null)
            {
                if (args.IsUpdateAvailable)
                {
                    // UIスレッドで表示を更新
                    Dispatcher.Invoke(() =>
                    {
                        UpdateTextBlock.Text = "新しいバージョン（"
                        + args.CurrentVersion
                        + "）が利用可能です。";
                        UpdateTextBlock.Foreground = new SolidColorBrush(Colors.Red);
                        this.Btn_Download.IsEnabled = true;
                    });
                }
            }
            return;
        }
    }
}
