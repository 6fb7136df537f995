/*
 * Drives Page3_AddressViewModel against a real SQLite address book set up by ViewModelTestBase,
 * with fakes standing in for the UI. CommonOpenFileDialog.NextFile is the file an import opens,
 * DialogHost.Answer is the answer to the confirmation, the fake SnackbarMessageQueue records each
 * message, and Dispatcher.Around can hold back a dispatched action. What the view model fills in
 * the background is awaited with WaitUntil, and what the imports store is read from the database
 * with Addresses.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using ObneRel.Services;
using ObneRel.ViewModels;
using Xunit;

namespace ObneRel.Tests;

[Collection("Settings")]
public sealed class AddressViewModelTests : ViewModelTestBase
{
    /// <summary>
    /// A header starting like this is taken as a 町字マスタ; the refusal test shows that one starting
    /// "code,machiaza_id" is rejected.
    /// </summary>
    private const string MachiazaHeader = "lg_code,machiaza_id,machiaza_type,pref,pref_kana";

    /// <summary>A 町字マスタ row of 37 fields: 都道府県, 市区町村, 政令市区, 大字・町, 小字 and their kana.</summary>
    private static string MachiazaRow(string id, string ward, string wardKana, string town, string townKana, string koaza, string koazaKana)
    {
        // Only the fields set below are filled: 0 is lg_code, 1 the ID, 3/4 the prefecture, 9/10
        // the city, 12/13 the ward, 15/16 the town and 21/22 the 小字, each followed by its kana.
        // The stored address joins them, so the 小字 北 gives 北海道札幌市中央区旭ケ丘北.
        var f = Enumerable.Repeat("", 37).ToArray();
        (f[0], f[1], f[3], f[4], f[9], f[10]) = ("011002", id, "北海道", "ホッカイドウ", "札幌市", "サッポロシ");
        (f[12], f[13], f[15], f[16], f[21], f[22]) = (ward, wardKana, town, townKana, koaza, koazaKana);
        return string.Join(",", f);
    }

    private string WriteCsv(string name, params string[] lines)
    {
        var path = Path.Combine(Folder, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    private static List<object> Messages(Page3_AddressViewModel vm) => ((SnackbarMessageQueue)vm.SnackbarMessageQueue).Messages;

    [Theory]
    [InlineData("small", new[] { "0000101 北海道札幌市中央区旭ケ丘 ホッカイドウサッポロシチュウオウクアサヒガオカ" })]
    [InlineData("big", new[] { "0000101 北海道札幌市中央区旭ケ丘 ホッカイドウサッポロシチュウオウクアサヒガオカ",
                               "0000102 北海道札幌市中央区旭ケ丘北 ホッカイドウサッポロシチュウオウクアサヒガオカキタ" })]
    public async Task ImportMachiaza_StoresEachAddressOnce(string type, string[] expected)
    {
        var row = MachiazaRow("0000101", "中央区", "チュウオウク", "旭ケ丘", "アサヒガオカ", "", "");
        // The file holds the plain row, a row with the 小字 北, the plain row again and a three-field
        // row. For both types the duplicate is stored once and the short row is skipped, while
        // only "big" stores the 小字 row.
        CommonOpenFileDialog.NextFile = WriteCsv("mt_town_all.csv", MachiazaHeader, row,
            MachiazaRow("0000102", "中央区", "チュウオウク", "旭ケ丘", "アサヒガオカ", "北", "キタ"), row, "011002,0000103,短い行");
        var vm = new Page3_AddressViewModel();

        await vm.RunImportCommand.ExecuteAsync(type);

        Assert.Equal(expected, Addresses(AddressBook).Select(a => $"{a.MachiazaId} {a.Address} {a.Kana}"));
        // AddressCount is updated in the background after the import returns.
        WaitUntil(() => vm.AddressCount == expected.Length);
        // The date shown and saved is the CSV file's creation time as yyyy/MM/dd, not the time of
        // the import.
        var created = new FileInfo(CommonOpenFileDialog.NextFile).CreationTime.ToString("yyyy/MM/dd");
        Assert.Equal(created, vm.AddressBookCreationTime);
        Assert.Equal(created, Settings.AddressBookCreationTime);
    }

    [Fact]
    public async Task Imports_RefuseAnEmptyFileAndAFileOfTheWrongKind()
    {
        var row = MachiazaRow("0000101", "中央区", "チュウオウク", "旭ケ丘", "アサヒガオカ", "", "");
        var vm = new Page3_AddressViewModel();

        CommonOpenFileDialog.NextFile = WriteCsv("empty.csv");
        await vm.RunImportCommand.ExecuteAsync("small");
        CommonOpenFileDialog.NextFile = WriteCsv("other.csv", "code,machiaza_id", row);
        await vm.RunImportCommand.ExecuteAsync("small");
        CommonOpenFileDialog.NextFile = WriteCsv("mt_town_all.csv", MachiazaHeader, row);
        // A valid 町字マスタ file handed to the 郵便番号 import is refused too, so each import checks its
        // own format.
        await vm.RunImportYuseiCommand.ExecuteAsync(null);

        Assert.Equal(new object[] { "CSVファイルが空です。", "町字マスタ CSV ファイルではありません。", "郵便番号データ CSV ファイルではありません。" },
            Messages(vm));
        Assert.Empty(Addresses(AddressBook));
        Assert.Equal("-", Settings.AddressBookCreationTime);
    }

    [Fact]
    public async Task ImportYusei_StoresEveryLineFromTheFirst_WithTheNoteCut()
    {
        // There is no header line, so the first line is stored too. The postcode fills MachiazaId.
        // The address joins the last three text fields and the kana joins the half-width kana
        // fields, each with the note from （ or ( onward cut. The 2丁目 line then gives the same
        // address as the 1丁目 line, and only the first is stored.
        CommonOpenFileDialog.NextFile = WriteCsv("utf_ken_all.csv",
            "01101,\"060  \",\"0600000\",\"ﾎｯｶｲﾄﾞｳ\",\"ｻｯﾎﾟﾛｼﾁｭｳｵｳｸ\",\"ｲｶﾆｹｲｻｲｶﾞﾅｲﾊﾞｱｲ\",\"北海道\",\"札幌市中央区\",\"以下に掲載がない場合\",0,0,0,0,0,0",
            "01101,\"064  \",\"0640941\",\"ﾎｯｶｲﾄﾞｳ\",\"ｻｯﾎﾟﾛｼﾁｭｳｵｳｸ\",\"ｱｻﾋｶﾞｵｶ(1ﾁｮｳﾒ)\",\"北海道\",\"札幌市中央区\",\"旭ケ丘（１丁目）\",0,0,1,0,0,0",
            "01101,\"064  \",\"0640942\",\"ﾎｯｶｲﾄﾞｳ\",\"ｻｯﾎﾟﾛｼﾁｭｳｵｳｸ\",\"ｱｻﾋｶﾞｵｶ(2ﾁｮｳﾒ)\",\"北海道\",\"札幌市中央区\",\"旭ケ丘（２丁目）\",0,0,1,0,0,0");
        var vm = new Page3_AddressViewModel();

        await vm.RunImportYuseiCommand.ExecuteAsync(null);

        Assert.Equal(new[] { "0600000 北海道札幌市中央区以下に掲載がない場合 ﾎｯｶｲﾄﾞｳｻｯﾎﾟﾛｼﾁｭｳｵｳｸｲｶﾆｹｲｻｲｶﾞﾅｲﾊﾞｱｲ",
                             "0640941 北海道札幌市中央区旭ケ丘 ﾎｯｶｲﾄﾞｳｻｯﾎﾟﾛｼﾁｭｳｵｳｸｱｻﾋｶﾞｵｶ" },
            Addresses(AddressBook).Select(a => $"{a.MachiazaId} {a.Address} {a.Kana}"));
        WaitUntil(() => vm.AddressCount == 2);
    }

    [Fact]
    public async Task Delete_EmptiesTheBookOnlyWhenConfirmed()
    {
        DatabaseServiceTests.Insert(AddressBook, ("0001001", "北海道札幌市", "ホッカイドウサッポロシ"), ("0002001", "東京都千代田区", "トウキョウトチヨダク"));
        var vm = new Page3_AddressViewModel();
        WaitUntil(() => vm.AddressCount == 2);

        DialogHost.Answer = "False";
        await vm.DeleteCommand.ExecuteAsync(null);
        Assert.Equal(2, Addresses(AddressBook).Count);
        Assert.Equal(2, vm.AddressData.Count);

        DialogHost.Answer = "True";
        await vm.DeleteCommand.ExecuteAsync(null);
        Assert.Empty(Addresses(AddressBook));
        Assert.Empty(vm.AddressData);
        Assert.Equal(0, vm.AddressCount);
    }

    [Fact]
    public void Search_ShowsTheLatestKeyword_AndReloadListsAll()
    {
        DatabaseServiceTests.Insert(AddressBook, ("0001001", "北海道札幌市", "ホッカイドウサッポロシ"), ("0002001", "東京都千代田区", "トウキョウトチヨダク"));
        var vm = new Page3_AddressViewModel();
        WaitUntil(() => vm.AddressCount == 2);

        // 先に打った語の結果が後から届く
        using var first = new ManualResetEventSlim();
        int started = 0, done = 0;
        // Around wraps every Dispatcher.Invoke. The first call blocks the calling thread until
        // first is set, so the 北海道 search lands after the later 東京都 one. The list must still show
        // 東京都's result, so a late result for an older keyword may not overwrite a newer one.
        System.Windows.Threading.Dispatcher.Around = a =>
        {
            if (Interlocked.Increment(ref started) == 1)
                first.Wait();
            a();
            Interlocked.Increment(ref done);
        };
        vm.SearchText = "北海道";
        WaitUntil(() => started == 1);
        vm.SearchText = "東京都";
        WaitUntil(() => done == 1);
        first.Set();
        WaitUntil(() => done == 2);
        Assert.Equal(new[] { "0002001" }, vm.AddressData.Select(a => a.MachiazaId));

        // Cleared so that the reload's dispatch is not wrapped.
        System.Windows.Threading.Dispatcher.Around = null;
        vm.ReloadCommand.Execute(null);
        WaitUntil(() => vm.AddressCount == 2);
        Assert.Null(vm.SearchText);
    }

    [Fact]
    public async Task AddressBookChosenOnSettings_IsListedAndImportedInto_AndAZoomKeepsIt()
    {
        var kyoto = Book("Kyoto.db");
        DatabaseService.CreateDatabaseAddress(kyoto);
        DatabaseServiceTests.Insert(kyoto, ("0260001", "京都府京都市", "キョウトフキョウトシ"));
        DatabaseServiceTests.Insert(AddressBook, ("0001001", "北海道札幌市", "ホッカイドウサッポロシ"));
        var settingsPage = new Page4_SettingsViewModel();
        var vm = new Page3_AddressViewModel();
        WaitUntil(() => vm.AddressData.FirstOrDefault()?.MachiazaId == "0001001" && vm.AddressCount == 1);

        settingsPage.SelectedFile = "Kyoto.db";
        WaitUntil(() => vm.AddressData.FirstOrDefault()?.MachiazaId == "0260001" && vm.AddressCount == 1);

        CommonOpenFileDialog.NextFile = WriteCsv("mt_town_all.csv", MachiazaHeader,
            MachiazaRow("0000101", "中央区", "チュウオウク", "旭ケ丘", "アサヒガオカ", "", ""));
        await vm.RunImportCommand.ExecuteAsync("small");
        // The import goes into the chosen book, and AddressBook.db keeps its one row.
        Assert.Equal(2, Addresses(kyoto).Count);
        Assert.Single(Addresses(AddressBook));
        WaitUntil(() => vm.AddressCount == 2);

        // 実行中に手で編集された設定
        var edited = Settings;
        // The settings file is changed on disk in the meantime. Both the chosen book and Teal
        // survive setting the zoom, so the zoom is saved onto the settings as they are now.
        edited.PrimaryColor = "Teal";
        SettingsService.Instance.SaveSettings(edited);
        vm.ZoomScale = 1.5;
        Assert.Equal(kyoto, Settings.AddressBookPath);
        Assert.Equal("Teal", Settings.PrimaryColor);
        Assert.Equal(1.5, Settings.ZoomScale);
    }
}
