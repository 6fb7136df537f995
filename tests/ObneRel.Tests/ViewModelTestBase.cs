using CommunityToolkit.Mvvm.Messaging;
using MaterialDesignThemes.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using ObneRel.Models;
using ObneRel.Services;
using Xunit;

namespace ObneRel.Tests;

/// <summary>The view models share the one settings file in the output folder, so their tests run one at a time.</summary>
[CollectionDefinition("Settings")]
public class SettingsCollection
{
}

/// <summary>
/// Points the settings at an address book and NG dictionary of the test's own, as MainWindow.Initialize creates them.
/// </summary>
public abstract class ViewModelTestBase : IDisposable
{
    protected readonly string Folder = Directory.CreateTempSubdirectory("obnerel-vm-").FullName;

    protected string AddressBook => Book("AddressBook.db");

    /// <summary>A file of the address-book folder, which 設定 lists.</summary>
    protected string Book(string name) => Path.Combine(Folder, "AddressBook", name);

    protected ViewModelTestBase()
    {
        Directory.CreateDirectory(Path.Combine(Folder, "AddressBook"));
        var settings = new AppSettings { AddressBookPath = AddressBook, NGDictionaryPath = Path.Combine(Folder, "NGDictionary.db") };
        SettingsService.Instance.SaveSettings(settings);
        DatabaseService.CreateDatabaseAddress(settings.AddressBookPath);
        DatabaseService.CreateDatabaseNGDictionary(settings.NGDictionaryPath);
        DialogHost.Answer = null;
        CommonOpenFileDialog.NextFile = null;
        System.Windows.Threading.Dispatcher.Around = null;
    }

    public void Dispose()
    {
        WeakReferenceMessenger.Default.Reset();
        File.Delete(SettingsService.Instance.SettingsFilePath);
        Directory.Delete(Folder, true);
    }

    protected static AppSettings Settings => SettingsService.Instance.LoadSettings();

    protected static List<List_Address> Addresses(string dbPath) =>
        DatabaseService.Instance.LoadData_Address("SELECT * FROM Table_Address", dbPath, new Dictionary<string, object>());

    /// <summary>Waits for what a view model fills in the background.</summary>
    protected static void WaitUntil(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "timed out");
            Thread.Sleep(10);
        }
    }
}
