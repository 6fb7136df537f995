/*
 * Manages the address-book database files in one folder, the folder of the address-book path in
 * settings. It lists the *.db files there. Selecting one saves its full path and sends two
 * messages so other views switch books. Rename and delete act on the selected file, report file
 * errors in the snackbar, and then change the selection, which saves the new path.
 */
using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MaterialDesignThemes.Wpf;
using ObneRel.Services;
using ObneRel.Views.UserControls;

namespace ObneRel.ViewModels
{
    public partial class Page4_SettingsViewModel : ObservableObject
    {
        private readonly SettingsService _settingsService = SettingsService.Instance;

        /// <summary>住所録フォルダ</summary>
        private readonly string _folder;

        /// <summary>住所録フォルダの *.db ファイル名</summary>
        public ObservableCollection<string> DbFiles { get; } = new ObservableCollection<string>();

        /// <summary>選択中（＝使用中）の住所録</summary>
        [ObservableProperty]
        private string? selectedFile;

        /// <summary>名前の変更で入力する新しい名前</summary>
        [ObservableProperty]
        private string newFileName = "";

        public ISnackbarMessageQueue SnackbarMessageQueue { get; } = new SnackbarMessageQueue();

        public Page4_SettingsViewModel()
        {
            var current = _settingsService.LoadSettings().AddressBookPath;
            // The folder is fixed here from the current path, and every rename and delete acts
            // inside it.
            _folder = Path.GetDirectoryName(current)!;
            if (Directory.Exists(_folder))
            {
                foreach (var file in Directory.GetFiles(_folder, "*.db"))
                    DbFiles.Add(Path.GetFileName(file));
            }
            // The match is by file name only. If the saved book is not in the list, nothing is
            // selected and settings stay unchanged.
            SelectedFile = DbFiles.FirstOrDefault(f => f == Path.GetFileName(current));
        }

        /// <summary>
        /// Null, as after the last file is deleted, returns early, so settings keep the old path.
        /// </summary>
        partial void OnSelectedFileChanged(string? value)
        {
            if (value is null)
                return;
            var settings = _settingsService.LoadSettings();
            settings.AddressBookPath = Path.Combine(_folder, value);
            _settingsService.SaveSettings(settings);
            WeakReferenceMessenger.Default.Send(new SelectedFileChangedMessage(value));
            WeakReferenceMessenger.Default.Send(new DatabaseChangedMessage());
        }

        [RelayCommand]
        private void Rename()
        {
            if (SelectedFile is null || string.IsNullOrWhiteSpace(NewFileName))
                return;
            var oldName = SelectedFile;
            var newName = NewFileName.Trim();
            // Example: "site A" becomes "site A.db", and "b.DB" is kept as it is.
            if (!newName.EndsWith(".db", StringComparison.OrdinalIgnoreCase))
                newName += ".db";
            try
            {
                // File.Move throws if the target name exists and the catch reports it, so an
                // existing book is not overwritten.
                File.Move(Path.Combine(_folder, oldName), Path.Combine(_folder, newName));
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException)
            {
                SnackbarMessageQueue.Enqueue("名前を変更できませんでした: " + ex.Message);
                return;
            }
            // Replacing the entry in place keeps its position. Setting SelectedFile next saves the
            // new path and sends both messages.
            DbFiles[DbFiles.IndexOf(oldName)] = newName;
            SelectedFile = newName;
            NewFileName = "";
        }

        [RelayCommand]
        private async Task DeleteAsync()
        {
            if (SelectedFile is null)
                return;
            var fileName = SelectedFile;
            var view = new Dialog_Confirm { Message = $"{fileName} を削除してよろしいですか？", IconKind = PackIconKind.DeleteAlert };
            // "Main" must match a DialogHost identifier in the window. The result is compared as
            // text, so only a true value goes on to delete.
            var result = await DialogHost.Show(view, "Main");
            if (result?.ToString() != "True")
                return;
            try
            {
                File.Delete(Path.Combine(_folder, fileName));
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                SnackbarMessageQueue.Enqueue("削除できませんでした: " + ex.Message);
                return;
            }
            // The file is removed from the list first, so FirstOrDefault can only pick a file that
            // remains.
            DbFiles.Remove(fileName);
            // 残っている住所録を使用中にする
            SelectedFile = DbFiles.FirstOrDefault();
        }

        // Message
        public class SelectedFileChangedMessage : ValueChangedMessage<string>
        {
            public SelectedFileChangedMessage(string value) : base(value)
            {
            }
        }
    }
}
