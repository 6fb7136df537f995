/*
 * Tests the address-book file list of Page4_SettingsViewModel. It lists the .db files of the
 * folder, and selecting, renaming or deleting the file in use updates AddressBookPath and sends
 * SelectedFileChangedMessage. Deleting waits for the confirmation in DialogHost.Answer.
 */
using CommunityToolkit.Mvvm.Messaging;
using MaterialDesignThemes.Wpf;
using ObneRel.Services;
using ObneRel.ViewModels;
using Xunit;

namespace ObneRel.Tests;

[Collection("Settings")]
public sealed class SettingsViewModelTests : ViewModelTestBase
{
    [Fact]
    public async Task FileList_SelectRenameAndDelete_KeepTheSettingOnTheFileInUse()
    {
        DatabaseService.CreateDatabaseAddress(Book("Kyoto.db"));
        // A file that is not .db stays out of DbFiles.
        File.WriteAllText(Book("memo.txt"), "");
        string? useDb = null;
        WeakReferenceMessenger.Default.Register<Page4_SettingsViewModel.SelectedFileChangedMessage>(this, (r, m) => useDb = m.Value);
        var vm = new Page4_SettingsViewModel();
        Assert.Equal(new[] { "AddressBook.db", "Kyoto.db" }, vm.DbFiles.Order());
        Assert.Equal("AddressBook.db", vm.SelectedFile);

        vm.SelectedFile = "Kyoto.db";
        Assert.Equal(Book("Kyoto.db"), Settings.AddressBookPath);
        Assert.Equal("Kyoto.db", useDb);

        // 既にある名前には変えられない
        vm.NewFileName = "AddressBook";
        vm.RenameCommand.Execute(null);
        Assert.StartsWith("名前を変更できませんでした", (string)Assert.Single(((SnackbarMessageQueue)vm.SnackbarMessageQueue).Messages));
        Assert.Equal("Kyoto.db", vm.SelectedFile);

        vm.NewFileName = "Nara";
        vm.RenameCommand.Execute(null);
        Assert.Equal(new[] { "AddressBook.db", "Nara.db" }, vm.DbFiles.Order());
        Assert.False(File.Exists(Book("Kyoto.db")));
        Assert.Equal(Book("Nara.db"), Settings.AddressBookPath);
        Assert.Equal("Nara.db", useDb);

        DialogHost.Answer = "False";
        await vm.DeleteCommand.ExecuteAsync(null);
        Assert.True(File.Exists(Book("Nara.db")));

        DialogHost.Answer = "True";
        await vm.DeleteCommand.ExecuteAsync(null);
        Assert.False(File.Exists(Book("Nara.db")));
        Assert.DoesNotContain("Nara.db", vm.DbFiles);
        // Deleting the file in use falls back to AddressBook.db and points the setting back to it.
        Assert.Equal("AddressBook.db", vm.SelectedFile);
        Assert.Equal(AddressBook, Settings.AddressBookPath);
    }
}
