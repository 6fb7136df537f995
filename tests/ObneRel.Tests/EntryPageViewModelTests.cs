/*
 * Tests the check logs of Page1_WorkerViewModel and Page2_VehicleViewModel against the NG
 * dictionary that ViewModelTestBase creates. Each row gets one CheckLog entry, starred when a
 * field holds an NG word, and selecting an entry sends its row number through
 * WeakReferenceMessenger. The file also tests column width conversion and Page1's kana search over
 * the address book.
 */
using CommunityToolkit.Mvvm.Messaging;
using ObneRel.Models;
using ObneRel.ViewModels;
using Xunit;

namespace ObneRel.Tests;

[Collection("Settings")]
public sealed class EntryPageViewModelTests : ViewModelTestBase
{
    [Fact]
    public void WorkerCheck_StarsRowsWithAnNGWord_SelectionSendsTheRow_AndConversionChangesOneColumn()
    {
        var vm = new Page1_WorkerViewModel();
        int? selectedRow = null;
        WeakReferenceMessenger.Default.Register<Page1_WorkerViewModel.SelectRowNoChangedMessage>(this, (r, m) => selectedRow = m.Value);

        vm.NewWorkerData.Add(new List_Worker { Name = "山田太郎", Company = "山田建設㈱" });
        vm.NewWorkerData.Add(new List_Worker { Name = "ｽｽﾞｷ", Kana = "ｽｽﾞｷ ｲﾁﾛｳ" });
        vm.NewWorkerData.Add(new List_Worker { Name = "佐藤花子" });
        // Editing a row already in the collection rechecks it, so row 3 gains its star.
        vm.NewWorkerData[2].Address = "港区①";

        Assert.Equal(new[] { "★1", "2", "★3" }, vm.CheckLog.Select(c => c.RowNumber));
        // Each message is the column's label and the NG word found. Row 2 has half-width kana but
        // no NG word, so its message is empty.
        Assert.Equal(new[] { "工事立入者所属: ㈱", "", "住所: ①" }, vm.CheckLog.Select(c => c.Message));

        vm.SelectedCheckLog = vm.CheckLog[2];
        Assert.Equal(3, selectedRow);

        // 列ヘッダーの右クリックメニューから
        Assert.True(vm.TryGetPropertyName("氏名ふりがな", out var property));
        vm.ConvertColumnToFullWidthCommand.Execute(property);
        // Only the chosen column changes, and the half-width space becomes a full-width space.
        Assert.Equal("スズキ　イチロウ", vm.NewWorkerData[1].Kana);
        Assert.Equal("ｽｽﾞｷ", vm.NewWorkerData[1].Name);
        vm.ConvertColumnToHalfWidthCommand.Execute(property);
        Assert.Equal("ｽｽﾞｷ ｲﾁﾛｳ", vm.NewWorkerData[1].Kana);
    }

    [Fact]
    public void VehicleCheck_FollowsAddedAndRemovedRows_AndSelectionSendsTheRow()
    {
        var vm = new Page2_VehicleViewModel();
        int? selectedRow = null;
        WeakReferenceMessenger.Default.Register<Page2_VehicleViewModel.SelectRowNoChangedMessage2>(this, (r, m) => selectedRow = m.Value);

        vm.NewVehicleData.Add(new List_Vehicle { CarNo = "品川 500 あ 12-34" });
        vm.NewVehicleData.Add(new List_Vehicle { Owner = "㈲田中運送" });
        Assert.Equal(new[] { "1", "★2" }, vm.CheckLog.Select(c => c.RowNumber));
        Assert.Equal("所有者: ㈲", vm.CheckLog[1].Message);

        vm.SelectedCheckLog = vm.CheckLog[1];
        Assert.Equal(2, selectedRow);

        // Removing row 1 renumbers the log, so the ㈲ row becomes ★1.
        vm.NewVehicleData.RemoveAt(0);
        Assert.Equal("★1", Assert.Single(vm.CheckLog).RowNumber);
    }

    [Fact]
    public void KanaSearch_ListsMatchingAddressesWithTheCount_AndAnEmptyBoxClearsThem()
    {
        DatabaseServiceTests.Insert(AddressBook, ("0001001", "北海道札幌市中央区", "ホッカイドウサッポロシチュウオウク"),
            ("0002001", "東京都千代田区丸の内", "トウキョウトチヨダクマルノウチ"),
            ("0001002", "北海道札幌市北区", "ホッカイドウサッポロシキタク"));
        var vm = new Page1_WorkerViewModel();

        vm.KanaSearchText = "サッポロ";
        WaitUntil(() => vm.SearchAddressCount == 2);
        Assert.Equal(new[] { "0001001", "0001002" }, vm.SearchAddressData.Select(a => a.MachiazaId));

        // An empty box clears the results instead of listing every address.
        vm.KanaSearchText = "";
        WaitUntil(() => vm.SearchAddressCount == 0);
        Assert.Empty(vm.SearchAddressData);
    }
}
