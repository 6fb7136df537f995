/*
 * View model for the worker entry page. It gives the base class twelve column headers mapped to
 * List_Worker properties and exposes the base rows under the name the view binds to. It also
 * searches the address book by kana as the text changes, runs each query off the UI thread, and
 * shows a result only if the text has not changed since. Zoom and row selection go out through
 * WeakReferenceMessenger with this page's own message types.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using ObneRel.Models;
using ObneRel.Services;

namespace ObneRel.ViewModels
{
    public partial class Page1_WorkerViewModel : EntryPageViewModel<List_Worker>
    {
        public Page1_WorkerViewModel() : base(new Dictionary<string, string>
        {
            { "申請種別", nameof(List_Worker.Type) },
            { "氏名", nameof(List_Worker.Name) },
            { "氏名ふりがな", nameof(List_Worker.Kana) },
            { "生年月日", nameof(List_Worker.Birthday) },
            { "住所", nameof(List_Worker.Address) },
            { "工事立入者所属", nameof(List_Worker.Company) },
            { "作業内容", nameof(List_Worker.Work) },
            { "車両運転の有効期限", nameof(List_Worker.License) },
            { "使用ゲートコード", nameof(List_Worker.Gcode) },
            { "税関交通区分コード", nameof(List_Worker.Z1code) },
            { "税関区域交通場所コード", nameof(List_Worker.Z2code) },
            { "税関区域立入理由コード", nameof(List_Worker.Z3code) },
        })
        {
        }

        /// <summary>
        /// This is the same collection object as Rows, so rows added to it or edited in it go
        /// through the base NG-word check.
        /// </summary>
        public ObservableCollection<List_Worker> NewWorkerData => Rows;

        // フリガナ検索の結果
        public ObservableCollection<List_Address> SearchAddressData { get; } = new ObservableCollection<List_Address>();

        [ObservableProperty]
        private string? kanaSearchText;

        [ObservableProperty]
        private int searchAddressCount;

        protected override void SendZoomChanged(string zoom) =>
            WeakReferenceMessenger.Default.Send(new ZoomChangedMessage1(zoom));

        protected override void SendSelectRowNoChanged(int rowNumber) =>
            WeakReferenceMessenger.Default.Send(new SelectRowNoChangedMessage(rowNumber));

        /// <summary>
        /// Each change starts a search without awaiting it. Earlier searches are not cancelled;
        /// their results are dropped when they finish.
        /// </summary>
        partial void OnKanaSearchTextChanged(string? value) => _ = SearchKanaAsync(value);

        /// <summary>住所録をフリガナで検索。空欄なら結果を消す</summary>
        private async Task SearchKanaAsync(string? keyword)
        {
            var data = new List<List_Address>();
            if (!string.IsNullOrEmpty(keyword))
            {
                // The keyword is bound as a parameter and joined with % in SQL, so it matches
                // anywhere in フリガナ, and a % or _ in the text still acts as a LIKE wildcard.
                string query = "SELECT * FROM Table_Address WHERE フリガナ LIKE '%' || @keyword || '%'";
                var parameters = new Dictionary<string, object> { { "@keyword", keyword } };
                // The path is read at search time, so a newly selected address book is used by the
                // next search.
                var dbPath = SettingsService.Instance.LoadSettings().AddressBookPath;
                data = await Task.Run(() => DatabaseService.Instance.LoadData_Address(query, dbPath, parameters));
            }
            // 入力が進んでいれば古い結果は捨てる
            if (keyword != KanaSearchText)
                return;

            SearchAddressData.Clear();
            foreach (var item in data)
                SearchAddressData.Add(item);
            SearchAddressCount = SearchAddressData.Count;
        }

        // Message
        public class ZoomChangedMessage1 : ValueChangedMessage<string>
        {
            public ZoomChangedMessage1(string value) : base(value)
            {
            }
        }

        public class SelectRowNoChangedMessage : ValueChangedMessage<int>
        {
            public SelectRowNoChangedMessage(int value) : base(value)
            {
            }
        }
    }
}
