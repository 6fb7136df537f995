/*
 * Drives the main window. It lists the four navigation pages, exposes the selected page's instance
 * for display, and keeps the theme colour in step with settings.json. The colour is applied once
 * at start, and after that a FileSystemWatcher rereads the file on each write and applies the
 * colour again only when PrimaryColor differs. StopThemeWatcher ends the watching and does nothing
 * on a second call.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using MaterialDesignThemes.Wpf;
using ObneRel.Helper;
using ObneRel.Models;
using ObneRel.Services;
using ObneRel.Views;

namespace ObneRel.ViewModels
{
    public partial class MainViewModel : ObservableObject
    {
        private readonly SettingsService _settingsService = SettingsService.Instance;

        /// <summary>設定ファイルの PrimaryColor を監視してテーマに反映する</summary>
        private FileSystemWatcher? _themeWatcher;

        private string _primaryColor;

        public ObservableCollection<NavigationItem> Pages { get; } = new ObservableCollection<NavigationItem>
        {
            new NavigationItem { Name = "作業者", PageType = typeof(Page1_Worker) },
            new NavigationItem { Name = "車両", PageType = typeof(Page2_Vehicle) },
            new NavigationItem { Name = "住所録", PageType = typeof(Page3_Address) },
            new NavigationItem { Name = "設定", PageType = typeof(Page4_Settings) },
        };

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SelectedPageInstance))]
        private NavigationItem? selectedPage;

        public Page? SelectedPageInstance => SelectedPage?.PageInstance;

        public ISnackbarMessageQueue SnackbarMessageQueue { get; } = new SnackbarMessageQueue();

        public MainViewModel()
        {
            _primaryColor = _settingsService.LoadSettings().PrimaryColor;
            ColorHelper.ApplyThemeColors(_primaryColor);

            var folder = Path.GetDirectoryName(_settingsService.SettingsFilePath)!;
            // The watcher needs a folder that exists, so the folder is created even before any
            // settings are saved.
            Directory.CreateDirectory(folder);
            _themeWatcher = new FileSystemWatcher(folder, Path.GetFileName(_settingsService.SettingsFilePath));
            _themeWatcher.Changed += OnSettingsFileChanged;
            _themeWatcher.Created += OnSettingsFileChanged;
            _themeWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// This runs on a watcher thread and can fire several times for one save. Comparing with
        /// the last applied colour skips the repeats, and the theme change is sent to the UI
        /// thread.
        /// </summary>
        private void OnSettingsFileChanged(object sender, FileSystemEventArgs e)
        {
            var color = _settingsService.LoadSettings().PrimaryColor;
            if (color == _primaryColor)
                return;
            _primaryColor = color;
            Application.Current.Dispatcher.Invoke(() => ColorHelper.ApplyThemeColors(color));
        }

        public void StopThemeWatcher()
        {
            if (_themeWatcher is null)
                return;
            _themeWatcher.EnableRaisingEvents = false;
            _themeWatcher.Dispose();
            _themeWatcher = null;
        }

        /// <summary>「設定」項目に通知マークを付ける</summary>
        public void AddNotification()
        {
            // First throws if no page is named 設定, so the name must match the entry in Pages.
            Pages.First(p => p.Name == "設定").Notification = 1;
        }
    }
}
