/*
 * Hosts the main window. It binds a MainViewModel, navigates MainFrame to the selected page, and
 * shows messenger values in UseDB and ZoomScale. On Loaded it prepares the databases, copies
 * bundled resources and starts an update check. Window bounds come from Settings when the window
 * is created and are saved on closing, with Maximized mapped to Normal both times.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ObneRel.Models;
using ObneRel.Services;
using ObneRel.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using AutoUpdaterDotNET;
using System.Linq;
using System.Collections.Generic;

namespace ObneRel.Views
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Loaded once in the constructor; OnClosing saves a freshly loaded copy instead of this
        /// one.
        /// </summary>
        public AppSettings Settings { get; private set; }

        private readonly SettingsService _settingsService = SettingsService.Instance;

        private readonly string appDataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData");


        public MainWindow()
        {
            InitializeComponent();
            Settings = _settingsService.LoadSettings();
            var VM = new MainViewModel();
            DataContext = VM;
            // Only a SelectedPageInstance change navigates MainFrame; other property changes are
            // ignored.
            VM.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(MainViewModel.SelectedPageInstance))
                {
                    MainFrame.Navigate(VM.SelectedPageInstance);
                }
            };
            // The window is held weakly as recipient; a null file name shows as empty text.
            WeakReferenceMessenger.Default.Register<Page4_SettingsViewModel.SelectedFileChangedMessage>(this, (r, m) =>
            {
                UseDB.Text = m.Value ?? "";
            });
            // All three page zoom message types write the same ZoomScale text, so the last message
            // received is shown.
            WeakReferenceMessenger.Default.Register<Page1_WorkerViewModel.ZoomChangedMessage1>(this, (r, m) =>
            {
                ZoomScale.Text = m.Value ?? "";
            });
            WeakReferenceMessenger.Default.Register<Page2_VehicleViewModel.ZoomChangedMessage2>(this, (r, m) =>
            {
                ZoomScale.Text = m.Value ?? "";
            });
            WeakReferenceMessenger.Default.Register<Page3_AddressViewModel.ZoomChangedMessage3>(this, (r, m) =>
            {
                ZoomScale.Text = m.Value ?? "";
            });
            // Assigned after the handler above is attached, so any SelectedPageInstance change it
            // causes reaches MainFrame; an empty Pages list gives null.
            VM.SelectedPage = VM.Pages.FirstOrDefault();
            Loaded += (s, e) =>
            {
                Initialize();
                // 指定のURLにあるVersion.xmlと比較して新しいバージョンがあればアップデート画面を表示
                AutoUpdater.Start("https://updates.example/App/ObneRel/Version.xml");
                // The handler unsubscribes itself after the first available update, so only one
                // notification is added.
                AutoUpdater.CheckForUpdateEvent += OnCheckForUpdate;
            };
            Closing += MainWindow_Closing;
        }
        /// <summary>
        /// Runs three checks in order: a path is set, the file exists, and its name matches a fixed
        /// executable name ignoring case. Each failure queues its own snackbar message and returns
        /// before anything starts.
        /// </summary>
        private void BtnToolRun_Click(object sender, RoutedEventArgs e)
        {
            var vm = (MainViewModel)DataContext;
            // ① 未登録
            if (string.IsNullOrEmpty(Settings.IDcardTIAPath))
            {
                vm.SnackbarMessageQueue.Enqueue("個別票作成ツールが登録されていません。");
                return;
            }

            // ② ファイル存在しない
            if (!File.Exists(Settings.IDcardTIAPath))
            {
                vm.SnackbarMessageQueue.Enqueue("個別票作成ツールが見つかりません。");
                return;
            }

            // ③ 指定ファイルでない
            if (!string.Equals(
                    Path.GetFileName(Settings.IDcardTIAPath),
                    "IDCMS.ApplicationForm_Koji.exe",
                    StringComparison.OrdinalIgnoreCase))
            {
                vm.SnackbarMessageQueue.Enqueue("IDCMS.ApplicationForm_Koji.exe が指定されていません。");
                return;
            }

            // 正しい場合のみ起動
            Process.Start(new ProcessStartInfo
            {
                FileName = Settings.IDcardTIAPath,
                UseShellExecute = true
            });
        }

        /// <summary> アプリ起動時の初期設定 </summary>
        public void Initialize()
        {
            //// データベース
            // AddressBookフォルダ
            string addressFolder = Path.GetDirectoryName(Settings.AddressBookPath);
            // For AddressBookPath C:\X\Data\AddressBook.db this is C:\X\Data; CreateDirectory also
            // builds missing parents.
            if (!Directory.Exists(addressFolder))
            {
                Directory.CreateDirectory(addressFolder);
            }

            // AddressBook.db作成
            DatabaseService.CreateDatabaseAddress(Settings.AddressBookPath);
            DatabaseService.CreateDatabaseNGDictionary(Settings.NGDictionaryPath);

            // Parent of the address book folder, C:\X in the example above. Only the exclamation
            // sound's presence is checked. If it is missing, all three files are copied and any
            // existing copies are overwritten.
            string desktopFolder = Path.GetDirectoryName(addressFolder);
            if (!File.Exists(Path.Combine(desktopFolder, "Sound_Exclamation.wav")))
            {
                CopyResourceToFolder("ObneRel.Resources.Sound_Exclamation.wav", Path.Combine(desktopFolder, "Sound_Exclamation.wav"));
                CopyResourceToFolder("ObneRel.Resources.Sound_Notify.wav", Path.Combine(desktopFolder, "Sound_Notify.wav"));
                CopyResourceToFolder("ObneRel.Resources.Document.pdf", Path.Combine(desktopFolder, "Document.pdf"));

            }
        }
        /// <summary>
        /// Throws when the embedded resource name is not found; FileMode.Create replaces an
        /// existing file.
        /// </summary>
        private void CopyResourceToFolder(string resourceName, string destinationPath)
        {
            using (var resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (resourceStream == null)
                {
                    throw new Exception("リソースが見つかりません: " + resourceName);
                }
                using (var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write))
                {
                    resourceStream.CopyTo(fileStream);
                }
            }
        }
        /// <summary>
        /// A null argument or no available update does nothing. The view model change runs on the
        /// UI thread through Dispatcher.Invoke.
        /// </summary>
        private void OnCheckForUpdate(UpdateInfoEventArgs args)
        {
            if (args != null)
            {
                if (args.IsUpdateAvailable)
                {
                    // UIスレッドで _notifications を更新
                    Dispatcher.Invoke(() =>
                    {
                        ((MainViewModel)DataContext).AddNotification();

                        // 一度だけ通知を出したいなら登録解除（または自アプリ側で抑止）
                        AutoUpdater.CheckForUpdateEvent -= OnCheckForUpdate;
                    });
                }
            }
        }

        /// <summary>
        /// A saved position is kept only if the saved rectangle touches some screen's working area.
        /// A window saved at Left -2500 on a detached monitor falls back to 10,10. Size is applied
        /// either way.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var windowBounds = new Rect(Settings.WindowLeft, Settings.WindowTop, Settings.WindowWidth, Settings.WindowHeight);
            if (IsWindowInsideAnyScreen(windowBounds))
            {
                Left = Settings.WindowLeft;
                Top = Settings.WindowTop;
            }
            else
            {
                Left = 10;
                Top = 10;
            }
            Width = Settings.WindowWidth;
            Height = Settings.WindowHeight;
            WindowState = Settings.WindowState == WindowState.Maximized ? WindowState.Normal : Settings.WindowState;
        }

        /// <summary>
        /// Each value is truncated to int, and touching any one screen's working area is enough.
        /// </summary>
        private static bool IsWindowInsideAnyScreen(Rect bounds)
        {
            var windowRect = new System.Drawing.Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
            return System.Windows.Forms.Screen.AllScreens.Any(screen =>
                screen.WorkingArea.IntersectsWith(windowRect));
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // A maximized or minimized state is stored as Normal, so the window never reopens
            // maximized or minimized.
            var stateToSave = WindowState == WindowState.Maximized || WindowState == WindowState.Minimized ? WindowState.Normal : WindowState;
            // RestoreBounds gives the normal-state rectangle even while maximized or minimized, so
            // the full-screen size is not saved.
            var restore = this.RestoreBounds;
            // Reloaded so only the window fields of the stored settings change before saving.
            var settings = _settingsService.LoadSettings();
            settings.WindowLeft = restore.Left;
            settings.WindowTop = restore.Top;
            settings.WindowWidth = restore.Width;
            settings.WindowHeight = restore.Height;
            settings.WindowState = stateToSave;
            _settingsService.SaveSettings(settings);
            // base.OnClosing raises the Closing event, so MainWindow_Closing runs after saving.
            base.OnClosing(e);
        }

        private void BtnOpenManual_Click(object sender, RoutedEventArgs e)
        {
            // Opens Document.pdf from the AppData folder beside the executable, not from the
            // folder Initialize copies it to.
            string file = System.IO.Path.Combine(appDataFolder, "Document.pdf");

            var psi = new ProcessStartInfo
            {
                FileName = file,
                UseShellExecute = true   // ★ PDF/Word/Excel などすべてこれでOK
            };
            Process.Start(psi);

        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Does nothing when DataContext is not a MainViewModel.
            if (this.DataContext is ObneRel.ViewModels.MainViewModel vm)
            {
                vm.StopThemeWatcher();
            }
        }

    }
}
