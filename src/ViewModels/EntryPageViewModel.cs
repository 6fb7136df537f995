/*
 * Shared base for the worker and vehicle entry pages. It owns the grid rows, hooks every added
 * row, and rebuilds a per-row NG-word log after any change to the collection or to a row property.
 * A header-to-property map from the subclass drives both the check and the width-conversion
 * commands through reflection on TRow. Zoom is saved to settings when it changes, and each
 * subclass decides how zoom and row selection are broadcast.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemes.Wpf;
using ObneRel.Helper;
using ObneRel.Models;
using ObneRel.Services;

namespace ObneRel.ViewModels
{
    /// <summary>
    /// 作業者・車両の入力画面に共通のロジック（NGワードのチェック、全角⇔半角変換、ズーム）
    /// </summary>
    public abstract partial class EntryPageViewModel<TRow> : ObservableObject where TRow : ObservableObject
    {
        private readonly SettingsService _settingsService = SettingsService.Instance;

        /// <summary>列ヘッダー → プロパティ名</summary>
        private readonly IReadOnlyDictionary<string, string> _columns;

        /// <summary>NG辞書（最初のチェックで読み込む）</summary>
        private List<string>? _ngWords;

        [ObservableProperty]
        private double zoomScale;

        [ObservableProperty]
        private List_CheckLog? selectedCheckLog;

        public ISnackbarMessageQueue SnackbarMessageQueue { get; } = new SnackbarMessageQueue();

        public ObservableCollection<List_CheckLog> CheckLog { get; } = new ObservableCollection<List_CheckLog>();

        /// <summary>入力グリッドの行</summary>
        protected ObservableCollection<TRow> Rows { get; } = new ObservableCollection<TRow>();

        protected EntryPageViewModel(IReadOnlyDictionary<string, string> columns)
        {
            _columns = columns;
            Rows.CollectionChanged += Rows_CollectionChanged;
            // Unless the saved value is 0, this assignment already runs OnZoomScaleChanged, which
            // rewrites settings and calls the subclass's send override from inside the base
            // constructor.
            ZoomScale = _settingsService.LoadSettings().ZoomScale;
        }

        protected abstract void SendZoomChanged(string zoom);

        protected abstract void SendSelectRowNoChanged(int rowNumber);

        public bool TryGetPropertyName(string header, out string propertyName) =>
            _columns.TryGetValue(header, out propertyName!);

        /// <summary>
        /// The whole settings file is loaded, edited and saved, so values written elsewhere are
        /// kept. Example: 1.25 is sent as 125% under P0, with the sign placed by the current
        /// culture.
        /// </summary>
        partial void OnZoomScaleChanged(double value)
        {
            var settings = _settingsService.LoadSettings();
            settings.ZoomScale = value;
            _settingsService.SaveSettings(settings);

            // zoomレベルの通知
            SendZoomChanged(ZoomScale.ToString("P0"));
        }

        partial void OnSelectedCheckLogChanged(List_CheckLog? value)
        {
            // A row number such as ★3 loses its marker and is sent as the 1-based number 3.
            if (value is not null)
                SendSelectRowNoChanged(int.Parse(value.RowNumber.TrimStart('★')));
        }

        [RelayCommand]
        private void ConvertColumnToFullWidth(string propertyName) => ConvertColumn(propertyName, WidthHelper.ToFullWidth);

        [RelayCommand]
        private void ConvertColumnToHalfWidth(string propertyName) => ConvertColumn(propertyName, WidthHelper.ToHalfWidth);

        private void ConvertColumn(string propertyName, Func<string, string> convert)
        {
            // The name must be a public property of TRow, or the ! leads to a
            // NullReferenceException. Null and non-string values are left alone, and each row
            // whose value changes raises PropertyChanged and so reruns the check.
            var property = typeof(TRow).GetProperty(propertyName)!;
            foreach (var row in Rows)
            {
                if (property.GetValue(row) is string text)
                    property.SetValue(row, convert(text));
            }
        }

        private void Rows_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed rows are unhooked and added rows hooked, so edits to rows in the grid rerun
            // the check.
            foreach (TRow row in e.OldItems ?? Array.Empty<TRow>())
                row.PropertyChanged -= Row_PropertyChanged;
            foreach (TRow row in e.NewItems ?? Array.Empty<TRow>())
                row.PropertyChanged += Row_PropertyChanged;
            RunCheck();
        }

        private void Row_PropertyChanged(object? sender, PropertyChangedEventArgs e) => RunCheck();

        /// <summary>
        /// 全行をNG辞書で検査してチェックログを作り直す。NGワードを含む行の番号には★を付ける
        /// </summary>
        private void RunCheck()
        {
            // The dictionary is read only on the first check, so this instance does not see later
            // edits to it.
            _ngWords ??= DatabaseService.Instance.LoadData_NGDictionary(_settingsService.LoadSettings().NGDictionaryPath);

            CheckLog.Clear();
            // Every row gets one entry, even a row with no hits, so entry i belongs to row i+1.
            for (int i = 0; i < Rows.Count; i++)
            {
                var found = new List<string>();
                foreach (var (header, propertyName) in _columns)
                {
                    var text = typeof(TRow).GetProperty(propertyName)!.GetValue(Rows[i]) as string;
                    foreach (var word in _ngWords)
                    {
                        // Contains is an ordinal match. Example: a 住所 value containing ㈱ adds "住所:
                        // ㈱", and the row is shown with ★.
                        if (word.Length > 0 && text?.Contains(word) == true)
                            found.Add($"{header}: {word}");
                    }
                }
                CheckLog.Add(new List_CheckLog
                {
                    RowNumber = (found.Count > 0 ? "★" : "") + (i + 1),
                    Message = string.Join(", ", found),
                });
            }
        }
    }
}
