/*
 * Backs an address-book page whose rows live in Table_Address of the SQLite file named in
 * settings. It loads those rows into an observable list, filters them with a LIKE search, clears
 * the table, and persists the zoom level. It also imports two CSV layouts into the same table.
 * LoadDataAsync and OnSearchTextChanged share _loadVersion, so only the most recently started
 * query fills AddressData. Each import command picks a file, checks that it can be opened and that
 * its first line matches, and runs the import while ProgressValue and IsBusy drive the UI. It then
 * stores the file's creation date in settings and reloads the list.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using ObneRel.Models;
using ObneRel.Services;
using ObneRel.Views.UserControls;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using Microsoft.WindowsAPICodePack.Dialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace ObneRel.ViewModels
{
    public partial class Page3_AddressViewModel : ObservableObject
    {
        /// <summary>
        /// Shared DatabaseService instance, used for reading rows and clearing the table. The two
        /// import methods open their own SQLiteConnection instead.
        /// </summary>
        private readonly DatabaseService _databaseService;
        /// <summary>
        /// Replaced with a freshly loaded copy before every save, so each save writes the stored
        /// settings with only one field changed.
        /// </summary>
        public AppSettings Settings { get; private set; }
        private readonly SettingsService _settingsService = SettingsService.Instance;

        /// <summary>
        /// Path of the SQLite address book; set from settings at construction and again whenever a
        /// DatabaseChangedMessage arrives.
        /// </summary>
        private string AddressBookPath;

        /// <summary>
        /// Setting the generated ZoomScale property runs OnZoomScaleChanged, which saves the value
        /// and broadcasts it.
        /// </summary>
        [ObservableProperty]
        private double zoomScale;

        [ObservableProperty]
        private List_Address _selectedAddressItem;

        /// <summary>
        /// Queue for the short status and error messages shown by the import and open checks.
        /// </summary>
        public ISnackbarMessageQueue SnackbarMessageQueue { get; } = new SnackbarMessageQueue();

        /// <summary>
        /// Always refilled in place with Clear and Add rather than replaced, so views bound to this
        /// instance see every change.
        /// </summary>
        public ObservableCollection<List_Address> AddressData { get; set; } = new ObservableCollection<List_Address>();

        // 住所数
        [ObservableProperty]
        private int addressCount;

        // 住所録作成日時
        [ObservableProperty]
        private string addressBookCreationTime;

        /// <summary>
        /// Settings must be loaded first, because AddressBookPath has to be set before the initial
        /// LoadDataAsync reads from it.
        /// </summary>
        public Page3_AddressViewModel()
        {
            Settings = _settingsService.LoadSettings();
            _databaseService = DatabaseService.Instance;

            AddressBookPath = Settings.AddressBookPath;
            AddressBookCreationTime = Settings.AddressBookCreationTime;
            // Assigning here runs OnZoomScaleChanged whenever the stored value differs from 0.
            // Construction therefore also re-saves settings and sends a ZoomChangedMessage3.
            ZoomScale = Settings.ZoomScale;

            // 設定で使用中の住所録が変わったら、その住所録を読み直す
            WeakReferenceMessenger.Default.Register<DatabaseChangedMessage>(this, (r, m) =>
            {
                // Reads the path through the settings service, not the Settings property, because
                // that property may still hold the copy loaded earlier.
                AddressBookPath = _settingsService.LoadSettings().AddressBookPath;
                // Reload also clears SearchText, so the newly selected book is shown unfiltered.
                Reload();
            });

            // Not awaited; the constructor returns before any rows arrive, and the list fills
            // later on the UI context.
            LoadDataAsync();
        }

        // Each load and search takes a number; only the latest one fills the list, so an older
        // query that finishes later cannot overwrite it.
        private int _loadVersion;

        // データベース読込 Task
        public async Task LoadDataAsync()
        {
            // Taking a new number here makes any load or search still running stale.
            var version = ++_loadVersion;
            string query = "SELECT * FROM Table_Address";

            var parameters = new Dictionary<string, object>();
            // The query runs on a pool thread; the await resumes on the caller's context, so
            // AddressData is changed there.
            var result = await Task.Run(() =>
                _databaseService.LoadData_Address(query, AddressBookPath, parameters));

            // Example: this load takes number 3, then a keystroke starts search 4. When the load
            // finishes, 3 differs from 4, so its rows are dropped.
            if (version != _loadVersion)
                return;
            AddressData.Clear();
            foreach (var item in result)
                AddressData.Add(item);

            AddressCount = AddressData.Count;
        }

        // 更新ボタン
        [RelayCommand]
        private void Reload()
        {
            // The load takes version n. If SearchText was not already null, clearing it starts a
            // search with version n+1 and an empty keyword, and that search's result wins.
            // Otherwise the load's result is used.
            LoadDataAsync();
            SearchText = null;
        }


        // 全国一括
        [RelayCommand]
        private async Task RunImportAsync(string type)
        {
            // type comes from the command parameter. "big" adds extra columns to each address, and
            // any other value builds the same strings as "small".
            using var dialog = new CommonOpenFileDialog
            {
                Title = "町字マスタ CSV を選択してください",
                IsFolderPicker = false,
                Multiselect = false,
                EnsureFileExists = true
            };
            dialog.Filters.Add(new CommonFileDialogFilter("CSV Files", "*.csv"));

            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;

            string csvPath = dialog.FileName;

            // 書き込み中等なら弾く
            if (!CanOpenFile(csvPath))
            {
                SnackbarMessageQueue.Enqueue("ファイルが他のアプリで開かれています。閉じてから再試行してください。");
                return;
            }

            try
            {
                // ヘッダ行を十分チェックしてから進むとエラーを減らせます
                using (var reader = new StreamReader(csvPath, Encoding.UTF8))
                {
                    var firstLine = reader.ReadLine();
                    if (firstLine == null)
                    {
                        SnackbarMessageQueue.Enqueue("CSVファイルが空です。");
                        return;
                    }
                    // A plain comma split without unquoting; the first two columns must read
                    // lg_code and machiaza_id after trimming.
                    var headers = firstLine.Split(',');
                    string exp0 = "lg_code";
                    string exp1 = "machiaza_id";
                    if (headers.Length < 2 || headers[0].Trim() != exp0 || headers[1].Trim() != exp1)
                    {
                        SnackbarMessageQueue.Enqueue("町字マスタ CSV ファイルではありません。");
                        return;
                    }

                    // Created on the UI thread, so reports from the background import are posted
                    // back to it before ProgressValue is set.
                    var progress = new Progress<double>(v => ProgressValue = v);
                    // IsBusy stays true until the finally block, even if the import throws.
                    IsBusy = true;
                    try
                    {
                        // The creation time is saved only when the import completes; the finally
                        // block still reloads the list when it throws.
                        await ImportAddressAsync(AddressBookPath, csvPath, type, progress);

                        // 住所録作成時間
                        var fileInfo = new FileInfo(csvPath);
                        // Uses the file system's creation time of the chosen CSV, formatted as
                        // yyyy/MM/dd for display and storage.
                        DateTime creationTime = fileInfo.CreationTime;

                        // Datetimeを文字列に変換
                        AddressBookCreationTime = creationTime.ToString("yyyy/MM/dd");

                        // 住所録作成時間保存
                        Settings = _settingsService.LoadSettings();
                        Settings.AddressBookCreationTime = creationTime.ToString("yyyy/MM/dd");
                        _settingsService.SaveSettings(Settings);
                    }
                    finally
                    {
                        // Cleared before reloading; the reload is not awaited, so the list
                        // refreshes after this method returns.
                        IsBusy = false;

                        LoadDataAsync();
                    }
                }
            }
            catch (IOException)
            {
                // Also catches IOException thrown during the import itself, since the import is
                // awaited inside this try block.
                SnackbarMessageQueue.Enqueue("ファイルが別のプロセスで使用されているためアクセスできません。");
            }
            catch (Exception ex)
            {
                SnackbarMessageQueue.Enqueue("予期せぬエラー: " + ex.Message);
            }
        }

        /// <summary>
        /// 町字マスタ CSV を読み込んで「住所」テーブルに一括登録する非同期メソッド
        /// </summary>
        /// <param name="dbPath">SQLite データベースファイルのパス</param>
        /// <param name="csvPath">インポートする CSV ファイルのパス</param>
        /// <param name="progress">
        /// 読み込み進捗を 0～100 の double 値で通知するための IProgress{double}。
        /// </param>
        public async Task ImportAddressAsync(string dbPath, string csvPath, string type, IProgress<double> progress = null, CancellationToken ct = default)
        {
            // Opens a dedicated connection for the bulk insert; it is disposed when the method
            // ends.
            using var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;");
            await conn.OpenAsync(ct);

            // 書き込み高速化用の PRAGMA
            using (var pragma = new SQLiteCommand(
                "PRAGMA journal_mode=MEMORY; PRAGMA synchronous=OFF;", conn))
                await pragma.ExecuteNonQueryAsync(ct);

            // The whole import is one transaction, so rows become visible only at Commit. If
            // anything throws first, disposing the uncommitted transaction discards them. Rows
            // already in the table are kept.
            using var tran = conn.BeginTransaction();
            // Prepared once and reused for every row; only the three parameter values change per
            // insert.
            using var insert = new SQLiteCommand(
                "INSERT INTO Table_Address (\"町字ID\", \"住所\", \"フリガナ\") VALUES (@id, @addr, @kana);",
                conn, tran);
            var pId = insert.Parameters.Add("@id", System.Data.DbType.String);
            var pAddr = insert.Parameters.Add("@addr", System.Data.DbType.String);
            var pKana = insert.Parameters.Add("@kana", System.Data.DbType.String);

            // 総行数（ヘッダー行除く）を読み込んでおくと、進捗計算が正確になる
            int totalLines = await Task.Run(() => File.ReadLines(csvPath).Count(), ct);
            // With only a header line, or an empty file, nothing is inserted and progress jumps
            // straight to 100.
            if (totalLines <= 1)
            {
                // ファイルがヘッダー行だけか、空の場合は何もしない
                progress?.Report(100);
                tran.Commit();
                return;
            }
            int dataLines = totalLines - 1;

            // ② バックグラウンドで 1 行ずつ読み込み → DB に INSERT
            await Task.Run(async () =>
            {

                // 既に登録した完全アドレスを覚えておく
                var seenAddresses = new HashSet<string>(StringComparer.Ordinal);

                // Counts every data row, including skipped and duplicate ones, so the percentage
                // follows the position in the file.
                int processed = 0;
                // Handles quoted fields and commas inside quotes, which the header check's plain
                // split does not.
                using var parser = new TextFieldParser(csvPath, Encoding.UTF8)
                {
                    TextFieldType = FieldType.Delimited,
                    HasFieldsEnclosedInQuotes = true
                };
                parser.SetDelimiters(",");

                // ヘッダー行を読み飛ばす
                if (!parser.EndOfData)
                    parser.ReadFields();

                while (!parser.EndOfData)
                {
                    // Cancellation is checked once per row; a cancel throws and the transaction is
                    // rolled back on dispose.
                    ct.ThrowIfCancellationRequested();
                    var fields = parser.ReadFields();

                    // フィールド数が足りない行はスキップ
                    if (fields == null || fields.Length < 37)
                    {
                        // Rows with fewer than 37 fields are counted but not inserted.
                        processed++;
                        continue;
                    }

                    string addr;
                    // The address joins columns 3, 6, 9, 12 and 15, and "big" appends column 21.
                    // Example: "A", "", "B", "C", "D" become "ABCD".
                    switch (type)
                    {
                        case "small":
                            addr = $"{fields[3]}{(!string.IsNullOrEmpty(fields[6]) ? fields[6] : "")}{fields[9]}{fields[12]}{fields[15]}";
                            break;
                        case "big":
                            addr = $"{fields[3]}{(!string.IsNullOrEmpty(fields[6]) ? fields[6] : "")}{fields[9]}{fields[12]}{fields[15]}{fields[21]}";
                            break;
                        default:
                            addr = $"{fields[3]}{(!string.IsNullOrEmpty(fields[6]) ? fields[6] : "")}{fields[9]}{fields[12]}{fields[15]}";
                            break;
                    }

                    // ─── (1) 完全アドレス(住所)の重複チェック ───
                    if (!seenAddresses.Add(addr))
                    {
                        // すでに同じ「住所」を登録済みならスキップ
                        processed++;
                        // Ordinal comparison keeps the first row for each exact address string and
                        // drops later ones with their IDs. Duplicates are checked only among this
                        // file's rows.
                        continue;
                    }

                    string kana;
                    // The reading is built from the columns just right of each address column: 4,
                    // 7, 10, 13, 16, and 22 for "big".
                    switch (type)
                    {
                        case "small":
                            kana = $"{fields[4]}{(!string.IsNullOrEmpty(fields[7]) ? fields[7] : "")}{fields[10]}{fields[13]}{fields[16]}";
                            break;
                        case "big":
                            kana = $"{fields[4]}{(!string.IsNullOrEmpty(fields[7]) ? fields[7] : "")}{fields[10]}{fields[13]}{fields[16]}{fields[22]}";
                            break;
                        default:
                            kana = $"{fields[4]}{(!string.IsNullOrEmpty(fields[7]) ? fields[7] : "")}{fields[10]}{fields[13]}{fields[16]}";
                            break;
                    }
                    // Column 1, the column the header check expects to be machiaza_id.
                    string id = fields[1];

                    // INSERT 実行
                    pId.Value = id;
                    pAddr.Value = addr;
                    pKana.Value = kana;
                    await insert.ExecuteNonQueryAsync(ct);

                    processed++;
                    // 500行ごとにプログレスを報告（毎回更新するとUIが重くなるため）
                    if (processed % 500 == 0 || processed == dataLines)
                    {
                        // Example with 1234 data rows: reports come at 500 (40.5), 1000 (81.0) and
                        // 1234 (100).
                        double pct = processed * 100.0 / dataLines;
                        progress?.Report(pct);

                        // Lets other queued work run briefly between batches of inserts.
                        await Task.Yield();
                    }
                }

                // ③ インデックス作成
                using var idx = new SQLiteCommand(
                    "CREATE INDEX IF NOT EXISTS idx_address_jusho ON Table_Address(\"住所\");",
                    conn
                );
                // Created after all inserts and inside the same transaction, so the index is built
                // once over the full data. IF NOT EXISTS makes repeated imports harmless here.
                await idx.ExecuteNonQueryAsync(ct);

                tran.Commit();
                // Sent after Commit, so 100 means the rows are saved.
                progress?.Report(100.0);
            }, ct);
        }


        // 全国一括（郵便番号）
        [RelayCommand]
        private async Task RunImportYuseiAsync()
        {
            // Same flow as RunImportAsync, but for a postal-code CSV that has no header row.
            using var dialog = new CommonOpenFileDialog
            {
                Title = "郵便番号データ CSV を選択してください",
                IsFolderPicker = false,
                Multiselect = false,
                EnsureFileExists = true
            };
            dialog.Filters.Add(new CommonFileDialogFilter("CSV Files", "*.csv"));

            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;

            string csvPath = dialog.FileName;

            // 書き込み中等なら弾く
            if (!CanOpenFile(csvPath))
            {
                SnackbarMessageQueue.Enqueue("ファイルが他のアプリで開かれています。閉じてから再試行してください。");
                return;
            }

            try
            {
                // ヘッダ行を十分チェックしてから進むとエラーを減らせます
                using (var reader = new StreamReader(csvPath, Encoding.UTF8))
                {
                    var firstLine = reader.ReadLine();
                    if (firstLine == null)
                    {
                        SnackbarMessageQueue.Enqueue("CSVファイルが空です。");
                        return;
                    }
                    var headers = firstLine.Split(',');
                    // With no header row, the first data record is compared to fixed values. The
                    // second still includes its quotes and padding, because Split does not
                    // unquote.
                    string exp0 = "01101";
                    string exp1 = "\"060  \"";
                    if (headers.Length < 2 || headers[0].Trim() != exp0 || headers[1].Trim() != exp1)
                    {
                        SnackbarMessageQueue.Enqueue("郵便番号データ CSV ファイルではありません。");
                        return;
                    }

                    var progress = new Progress<double>(v => ProgressValue = v);
                    IsBusy = true;
                    try
                    {
                        await ImportYuseiAddressAsync(AddressBookPath, csvPath, progress);

                        // 住所録作成時間
                        var fileInfo = new FileInfo(csvPath);
                        DateTime creationTime = fileInfo.CreationTime;

                        // Datetimeを文字列に変換
                        AddressBookCreationTime = creationTime.ToString("yyyy/MM/dd");

                        // 住所録作成時間保存
                        Settings = _settingsService.LoadSettings();
                        Settings.AddressBookCreationTime = creationTime.ToString("yyyy/MM/dd");
                        _settingsService.SaveSettings(Settings);
                    }
                    finally
                    {
                        IsBusy = false;

                        LoadDataAsync();
                    }
                }
            }
            catch (IOException)
            {
                SnackbarMessageQueue.Enqueue("ファイルが別のプロセスで使用されているためアクセスできません。");
            }
            catch (Exception ex)
            {
                SnackbarMessageQueue.Enqueue("予期せぬエラー: " + ex.Message);
            }
        }

        public async Task ImportYuseiAddressAsync(string dbPath, string csvPath, IProgress<double> progress = null, CancellationToken ct = default)
        {
            using var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;");
            await conn.OpenAsync(ct);

            // 書き込み高速化用の PRAGMA
            using (var pragma = new SQLiteCommand(
                "PRAGMA journal_mode=MEMORY; PRAGMA synchronous=OFF;", conn))
                await pragma.ExecuteNonQueryAsync(ct);

            using var tran = conn.BeginTransaction();
            using var insert = new SQLiteCommand(
                "INSERT INTO Table_Address (\"町字ID\", \"住所\", \"フリガナ\") VALUES (@id, @addr, @kana);",
                conn, tran);
            var pId = insert.Parameters.Add("@id", System.Data.DbType.String);
            var pAddr = insert.Parameters.Add("@addr", System.Data.DbType.String);
            var pKana = insert.Parameters.Add("@kana", System.Data.DbType.String);

            // 総行数（ヘッダー行除く）を読み込んでおくと、進捗計算が正確になる
            int totalLines = await Task.Run(() => File.ReadLines(csvPath).Count(), ct);
            if (totalLines <= 1)
            {
                // ファイルがヘッダー行だけか、空の場合は何もしない
                progress?.Report(100);
                tran.Commit();
                return;
            }
            int dataLines = totalLines - 1;

            // バックグラウンドで 1 行ずつ読み込み → DB に INSERT
            await Task.Run(async () =>
            {
                // 既に登録した完全アドレスを覚えておく
                var seenAddresses = new HashSet<string>(StringComparer.Ordinal);

                int processed = 0;
                using var parser = new TextFieldParser(csvPath, Encoding.UTF8)
                {
                    TextFieldType = FieldType.Delimited,
                    HasFieldsEnclosedInQuotes = true
                };
                // No header is skipped here, because the first record is already data.
                parser.SetDelimiters(",");


                while (!parser.EndOfData)
                {
                    ct.ThrowIfCancellationRequested();
                    var fields = parser.ReadFields();

                    // フィールド数が足りない行はスキップ
                    if (fields == null || fields.Length < 14)
                    {
                        processed++;
                        continue;
                    }

                    // Removes everything from the first full-width or ASCII opening parenthesis to
                    // the end. Example: "X（Y）" becomes "X".
                    var town = System.Text.RegularExpressions.Regex.Replace(fields[8], @"[（(].*$", "");

                    // 完全な住所はこの三つを結合したもの
                    string addr = fields[6] + fields[7] + town;

                    // ─── (1) 完全アドレス(住所)の重複チェック ───
                    if (!seenAddresses.Add(addr))
                    {
                        // すでに同じ「住所」を登録済みならスキップ
                        processed++;
                        // Because the parenthesised part is removed, rows that differ only in it
                        // collapse to the first one read.
                        continue;
                    }

                    // The reading is built the same way from columns 3, 4 and 5, with the same
                    // parenthesis trimming.
                    var townKana = System.Text.RegularExpressions.Regex.Replace(fields[5], @"[（(].*$", "");
                    string kana = fields[3] + fields[4] + townKana;
                    // Column 2 is stored in the 町字ID column.
                    string id = fields[2];

                    // INSERT 実行
                    pId.Value = id;
                    pAddr.Value = addr;
                    pKana.Value = kana;
                    await insert.ExecuteNonQueryAsync(ct);

                    processed++;
                    // 500行ごとにプログレスを報告（毎回更新するとUIが重くなるため）
                    if (processed % 500 == 0 || processed == dataLines)
                    {
                        double pct = processed * 100.0 / dataLines;
                        progress?.Report(pct);

                        await Task.Yield();
                    }
                }

                tran.Commit();
                progress?.Report(100.0);
            }, ct);
        }


        // ファイル開けるか
        private bool CanOpenFile(string path)
        {
            // Opening for read while sharing only read fails with IOException when another process
            // holds write access. That case, and only that exception type, returns false.
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
        }

        // 削除
        [RelayCommand]
        private async Task DeleteAsync()
        {
            // 履歴が0件なら何もしない
            if (AddressData.Count == 0)
                return;

            // The dialog is shown on the DialogHost identified as "Main".
            var view = new Dialog_Confirm { Message = "住所録を削除してよろしいですか？", IconKind = PackIconKind.DeleteAlert };
            var result = await DialogHost.Show(view, "Main");

            // Comparing the ToString form accepts either a boolean true or the string "True";
            // anything else, including null, cancels.
            if (result?.ToString() != "True") return;


            // Clears the table in the database file; the local list is then emptied directly
            // instead of reloaded.
            _databaseService.AddressBookClear(AddressBookPath);

            // 内部データをクリア
            AddressData.Clear();
            // Only the displayed value changes here; the stored settings are not written.
            AddressBookCreationTime = "-";
            AddressCount = 0;
        }


        /// <summary>
        /// Runs only when the value actually changes. Settings are reloaded before saving so only
        /// ZoomScale is altered.
        /// </summary>
        partial void OnZoomScaleChanged(double value)
        {
            Settings = _settingsService.LoadSettings();
            Settings.ZoomScale = value;
            _settingsService.SaveSettings(Settings);

            // zoomレベルの通知
            WeakReferenceMessenger.Default.Send(new ZoomChangedMessage3(ZoomScale.ToString("P0")));
        }

        // Message
        public class ZoomChangedMessage3 : ValueChangedMessage<string>
        {
            /// <summary>
            /// Carries the percent-formatted zoom text to any recipients registered for this
            /// message type.
            /// </summary>
            public ZoomChangedMessage3(string value) : base(value)
            {
            }
        }


        // 検索
        [ObservableProperty]
        private string searchText;

        /// <summary>
        /// The version is taken on the calling thread before the query starts, so this search
        /// overrides any earlier load or search still running.
        /// </summary>
        partial void OnSearchTextChanged(string value)
        {
            var version = ++_loadVersion;
            Task.Run(() =>
            {
                // The keyword is bound as a parameter, but any % or _ typed in it still act as
                // LIKE wildcards.
                string query = "SELECT * FROM Table_Address WHERE 住所 LIKE '%' || @keyword || '%'";
                // A null keyword becomes empty, so the pattern is '%%' and matches every row whose
                // 住所 is not null.
                var parameters = new Dictionary<string, object> { { "@keyword", value ?? "" } };
                var data = _databaseService.LoadData_Address(query, AddressBookPath, parameters);

                // UI スレッドで ObservableCollection を更新
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Checked on the UI thread just before the list is changed, so a newer load or
                    // search started meanwhile wins.
                    if (version != _loadVersion)
                        return;
                    AddressData.Clear();
                    foreach (var item in data)
                        AddressData.Add(item);
                    AddressCount = AddressData.Count;
                });
            });
        }

        // 進捗表示用バーのValue
        [ObservableProperty]
        private double progressValue;

        // 進捗完了するまで非同期表示用ステータス
        [ObservableProperty]
        private bool isBusy;
    }

}
