/*
 * Code-behind for the worker page that owns its view model and adds the grid behaviour that needs
 * UI elements. A messenger message selects a worker row by its number, and the up and down buttons
 * move the check-log grid to the previous or next row whose RowNumber contains a star. Other
 * handlers export the worker rows to a CP932 CSV file and build column-specific width-conversion
 * menu items on right-click. _isCellPreviouslySelected links three handlers: a mouse press or a
 * typing key sets it, and BeginningEdit reads it. _resizeTimer is replaced on each check-log
 * change, so column resizing runs once after a burst of changes.
 */
#pragma warning disable CS8625
using CommunityToolkit.Mvvm.Messaging;
using ObneRel.Models;
using ObneRel.ViewModels;
using ObneRel.Views;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ObneRel.Views;

/// <summary>
/// Page1_Worker.xaml の相互作用ロジック
/// </summary>
public partial class Page1_Worker : Page
{
    /// <summary>
    /// Recreated on each Add or Reset of CheckLog, so only the last change within 200 ms leads to a
    /// column resize.
    /// </summary>
    private System.Timers.Timer? _resizeTimer;

    public Page1_Worker()
    {
        InitializeComponent();
        // The view model is created here, and the other handlers reach it by casting DataContext
        // back to Page1_WorkerViewModel.
        var viewModel = new Page1_WorkerViewModel();
        DataContext = viewModel;

        // 行選択メッセージの購読
        WeakReferenceMessenger.Default.Register<Page1_WorkerViewModel.SelectRowNoChangedMessage>(this, (r, m) =>
        {
            // m.Value is a one-based row number, as shown to the user.
            SelectRowByNumber(m.Value);
        });
    }


    #region 行の確定メッセージを受け取ると、該当行を選択状態にする機能

    private void SelectRowByNumber(int rowNumber)
    {
        // ViewModelからUI要素へのアクセスを避けるため、
        // UIイベントであるこのメソッド内でItemsSourceを直接取得して操作します。
        var collection = this.Dg_NewWorkerData.ItemsSource as ObservableCollection<List_Worker>;
        // Returns without selecting if ItemsSource is not an ObservableCollection<List_Worker>.
        if (collection == null)
            return;

        // 指定された行番号（表示上の番号）のインデックスを計算（番号 = インデックス + 1）
        int index = rowNumber - 1;

        // インデックスが有効な範囲内にあるか確認
        if (index >= 0 && index < collection.Count)
        {
            // 選択状態にする
            var itemToSelect = collection[index];
            // Row number 3 gives index 2. A number of 0, a negative number or one past the end
            // fails the range check, and the selection is left as it was.
            Dg_NewWorkerData.SelectedItem = itemToSelect;

            // 念のためスクロールして見える位置へ移動
            Dg_NewWorkerData.ScrollIntoView(itemToSelect);
        }
    }
    #endregion


    #region リストの各行に対し、ScrollToStarメソッドを呼び出すイベントハンドラ

    //Dg_CheckLog内に含まれる★を探し、前後の★の箇所にスクロールする。
    private void Btn_UpJump_Click(object sender, RoutedEventArgs e)
    {
        // true searches toward index 0, false toward the end.
        this.ScrollToStar(this.Dg_CheckLog, true);
    }

    private void Btn_DownJump_Click(object sender, RoutedEventArgs e)
    {
        this.ScrollToStar(this.Dg_CheckLog, false);
    }

    #endregion

    #region ScrollToStarメソッド

    /// <summary>
    /// The search starts next to the selected row and skips that row itself. The search does not
    /// wrap, and if no starred row is found the selection stays unchanged.
    /// </summary>
    private void ScrollToStar(DataGrid dataGrid, bool scrollUp)
    {
        // With no selection the start is Count for up or -1 for down, so the loop begins at the
        // last or first row. With 10 rows and none selected, an upward search starts at i = 9.
        if (dataGrid.Items.Count == 0) return;

        // 選択行のインデックス取得または最初/最後
        int currentIndex = dataGrid.SelectedItem != null ? dataGrid.Items.IndexOf(dataGrid.SelectedItem) :
                           (scrollUp ? dataGrid.Items.Count : -1);

        if (scrollUp)
        {
            for (int i = currentIndex - 1; i >= 0; i--)
            {
                if (GetFirstColumnString(dataGrid.Items[i]).Contains("★"))
                {
                    dataGrid.SelectedItem = dataGrid.Items[i]; // 選択
                    dataGrid.ScrollIntoView(dataGrid.Items[i]); // スクロール
                    return;
                }
            }
        }
        else
        {
            for (int i = currentIndex + 1; i < dataGrid.Items.Count; i++)
            {
                if (GetFirstColumnString(dataGrid.Items[i]).Contains("★"))
                {
                    dataGrid.SelectedItem = dataGrid.Items[i]; // 選択
                    dataGrid.ScrollIntoView(dataGrid.Items[i]); // スクロール
                    return;
                }
            }
        }
    }

    private string GetFirstColumnString(object rowItem)
    {
        // RowNumber is read by reflection, so every row item in the grid must expose a property
        // with that name and a non-null value.
        return rowItem.GetType().GetProperty("RowNumber").GetValue(rowItem).ToString();
    }

    #endregion

    #region CSV保存ボタンクリック

    //CSVに出力を行う
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // 編集中のセルをコミットさせて最新値を反映
        Dg_NewWorkerData.CommitEdit(DataGridEditingUnit.Row, true);

        // The default name carries the current time to the second, so repeated exports do not
        // suggest the same name.
        var saveFileDialog = new CommonSaveFileDialog
        {
            DefaultExtension = "csv",
            DefaultFileName = $"人原簿_{DateTime.Now:yyyyMMddHHmmss}",
            EnsurePathExists = true,
            EnsureValidNames = true,
            OverwritePrompt = true
        };
        saveFileDialog.Filters.Add(new CommonFileDialogFilter("CSVファイル", "*.csv"));

        // Cancelling the dialog returns before any data is read.
        if (saveFileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            return;

        // Nothing is written if DataContext is not the worker view model.
        if (this.DataContext is Page1_WorkerViewModel viewModel)
        {
            var sb = new StringBuilder();
            // The twelve header names follow the same order as the fields joined for each row
            // below.
            sb.AppendLine("申請種別,氏名,氏名ふりがな,生年月日,住所,工事立入者所属,作業内容,車両運転の有効期限,使用ゲートコード,税関交通区分コード,税関区域交通場所コード,税関区域立入理由コード");

            foreach (var worker in viewModel.NewWorkerData)
            {
                // A value that contains a comma, quote or line break is quoted, so the columns of
                // that row stay in place in the saved file.
                var line = string.Join(",", new[]
                {
                    worker.Type,
                    worker.Name,
                    worker.Kana,
                    worker.Birthday ?? "",
                    worker.Address,
                    worker.Company,
                    worker.Work,
                    worker.License,
                    worker.Gcode,
                    worker.Z1code,
                    worker.Z2code,
                    worker.Z3code
                }.Select(Helper.CsvHelper.Field));
                sb.AppendLine(line);
            }

            // Shift_JIS で保存（APIの要件があれば UTF-8 等に変更可）
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // On .NET Core, code page 932 is available only after the provider registration above;
            // without it GetEncoding(932) throws.
            var encoding = System.Text.Encoding.GetEncoding(932); // CP932
            try
            {
                // WriteAllText replaces an existing file, and the dialog has already asked before
                // overwriting.
                System.IO.File.WriteAllText(saveFileDialog.FileName, sb.ToString(), encoding);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // Only I/O and permission errors are reported in the snackbar; any other exception
                // propagates.
                viewModel.SnackbarMessageQueue.Enqueue("CSVを保存できませんでした: " + ex.Message);
                return;
            }

            viewModel.SnackbarMessageQueue.Enqueue("CSVを保存しました。");
        }
    }

    #endregion

    #region 半角⇔全角の変換

    #region 文字種を変換するドロップダウンメニューを表示

    /// <summary>
    /// The ContextMenu defined in XAML is reused on every opening. Items tagged "DynamicConvert"
    /// from the previous opening are removed first, in reverse order so that each removal leaves
    /// the indices not yet visited unchanged. The column is found by hit-testing the mouse position
    /// and walking up to a DataGridCell.
    /// </summary>
    private void Dg_NewWorkerData_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        var dataGrid = sender as DataGrid;
        if (dataGrid == null) return;

        // 右クリック位置から列を特定
        var point = Mouse.GetPosition(dataGrid);
        var hit = VisualTreeHelper.HitTest(dataGrid, point)?.VisualHit;
        var cell = FindParent<DataGridCell>(hit);
        if (cell == null) return; // セル外なら何もしない

        // 列ヘッダー文字列を取得し、ViewModel のマップからプロパティ名を得る
        var columnHeaderText = cell.Column.Header?.ToString() ?? string.Empty;
        var vm = this.DataContext as Page1_WorkerViewModel;
        if (vm == null) return;

        // コンテキストメニューの取得（xamlで定義済み）
        var contextMenu = dataGrid.ContextMenu;
        if (contextMenu == null) return;

        // --- 逆順に削除 ---
        for (int i = contextMenu.Items.Count - 1; i >= 0; i--)
        {
            if (contextMenu.Items[i] is MenuItem mi && mi.Tag as string == "DynamicConvert")
                contextMenu.Items.RemoveAt(i);
        }
        #region 動的に構築してContextMenu.Items.Insertで挿入
        // The header text is mapped to a property name, which becomes the CommandParameter. A
        // column with no mapping gets no conversion items, so only the static XAML items remain.
        if (vm.TryGetPropertyName(columnHeaderText, out var propName))
        {
            var fullWidthMenu = new MenuItem();
            fullWidthMenu.Header = columnHeaderText + ": 半角→全角変換";
            fullWidthMenu.Command = vm.ConvertColumnToFullWidthCommand;
            fullWidthMenu.CommandParameter = propName;
            fullWidthMenu.Tag = "DynamicConvert"; // 識別用タグ

            //アイコンカインド
            fullWidthMenu.Icon = new MaterialDesignThemes.Wpf.PackIcon()
            {
                Kind = MaterialDesignThemes.Wpf.PackIconKind.AlphabeticalVariantOff,
                Foreground = (Brush)Application.Current.Resources["MaterialDesign.Brush.Primary"]
            };

            var halfWidthMenu = new MenuItem();
            halfWidthMenu.Header = columnHeaderText + ": 全角→半角変換";
            halfWidthMenu.Command = vm.ConvertColumnToHalfWidthCommand;
            halfWidthMenu.CommandParameter = propName;  // 引数に「プロパティ名（英字）」を渡す
            halfWidthMenu.Tag = "DynamicConvert";

            //アイコンカインド
            halfWidthMenu.Icon = new MaterialDesignThemes.Wpf.PackIcon()
            {
                Kind = MaterialDesignThemes.Wpf.PackIconKind.AlphabeticalVariant,
                Foreground = (Brush)Application.Current.Resources["MaterialDesign.Brush.Primary"]
            };


            // 列ヘッダー文字列の取得やメニュー表示制御のあと
            contextMenu.Items.Insert(0, halfWidthMenu); // index=1
            // Both items are inserted at 0, so the full-width item ends up first and the
            // half-width item second, above the static items.
            contextMenu.Items.Insert(0, fullWidthMenu); // index=0
        }
        #endregion
    }

    //右クリック時のマルチセレクトアウトプットエラー修正
    private static T? FindParent<T>(DependencyObject? child) where T : DependencyObject
    {
        // The walk starts with the child itself and returns null when the child is null or no
        // ancestor is a T.
        while (child != null && child is not T)
            child = VisualTreeHelper.GetParent(child);
        return child as T;
    }

    #endregion

    #endregion


    #region 右クリック時の選択の挙動について

    /// <summary>
    /// Set by a mouse press or a typing key and read by BeginningEdit, so a first click only
    /// selects a cell and a click on an already selected cell edits it.
    /// </summary>
    private bool _isCellPreviouslySelected;

    private void MyDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var dataGrid = sender as DataGrid;
        if (dataGrid == null) return;

        // クリック位置からDataGridCellを特定
        var hitTestResult = VisualTreeHelper.HitTest(dataGrid, e.GetPosition(dataGrid));
        DataGridCell? cell = null;

        if (hitTestResult?.VisualHit is DependencyObject dep)
        {
            DependencyObject? current = dep;
            while (current != null && current is not DataGridCell)
                current = VisualTreeHelper.GetParent(current);

            cell = current as DataGridCell;
        }

        if (cell != null)
        {
            // クリック前に選択済みだったセルをフラグに保存
            _isCellPreviouslySelected = cell.IsSelected;
        }
        else
        {
            _isCellPreviouslySelected = false;
        }
    }

    /// <summary>
    /// Any edit start is cancelled while the flag is false, including one begun by a double-click
    /// on a cell that was not selected before.
    /// </summary>
    private void MyDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
    {
        // 以前から選択済みでなければ編集開始をキャンセル
        if (!_isCellPreviouslySelected)
        {
            e.Cancel = true;
        }
    }

    //文字・数字・スペースキーの入力時は編集を開始する
    private void MyDataGrid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        var dataGrid = sender as DataGrid;
        if (dataGrid == null) return;

        // Letters, top-row digits, numpad digits and space set the flag before BeginEdit, so the
        // BeginningEdit check lets that edit through. Other keys leave the flag as the last click
        // set it.
        if ((e.Key >= Key.A && e.Key <= Key.Z) ||
            (e.Key >= Key.D0 && e.Key <= Key.D9) ||
            (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
            e.Key == Key.Space)
        {
            _isCellPreviouslySelected = true;
            dataGrid.BeginEdit();
            return;
        }

        // Ctrl+V の場合も編集を開始
        if (e.Key == Key.V && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
        {
            _isCellPreviouslySelected = true;
            dataGrid.BeginEdit();
        }
    }

    #endregion


    #region キー処理

    private void DataGrid_Loaded(object sender, RoutedEventArgs e)
    {
        var viewModel = DataContext as Page1_WorkerViewModel;
        if (viewModel != null)
        {
            // CheckLogのCollectionChangedイベントにハンドラを登録
            viewModel.CheckLog.CollectionChanged += CheckLog_CollectionChanged;
        }
    }

    private void CheckLog_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // CollectionChangedが発生したタイミングではまだ描画が終わっていないので
        // タイマーで少し遅延させて描画が終わった後に幅を更新させる
        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset ||
            e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
        {
            _resizeTimer?.Stop();
            _resizeTimer?.Dispose();

            // One-shot 200 ms timer. Elapsed runs on a thread-pool thread, so the column change is
            // posted to the Dispatcher at Background priority, after pending rendering.
            _resizeTimer = new System.Timers.Timer(200);
            _resizeTimer.AutoReset = false;
            _resizeTimer.Elapsed += (s, ev) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // 全列の幅を自動調整
                    foreach (var item in Dg_CheckLog.Columns)
                    {
                        // 一旦セル内容に合わせた幅に設定
                        item.Width = new DataGridLength(1, DataGridLengthUnitType.SizeToCells);
                        // Auto設定
                        item.Width = DataGridLength.Auto;
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            };
            _resizeTimer.Start();
        }
    }

    //特定データグリッドにポイントがある場合のみ行われる
    private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Without Ctrl the event is not handled and the grid scrolls as usual.
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            var viewModel = (Page1_WorkerViewModel)this.DataContext;
            double zoomStep = e.Delta > 0 ? 0.05 : -0.05;

            // Each notch changes the scale by 0.05 within 0.5 to 3.0. At 2.98, one notch up gives
            // 3.03, which is clamped to 3.0.
            viewModel.ZoomScale = Math.Clamp(viewModel.ZoomScale + zoomStep, 0.5, 3.0);

            e.Handled = true; // イベントを消費してスクロールを抑制
        }
    }

    //オートファンクションでID列の番号を生成
    private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
    {
        // The header comes from the row's current zero-based index plus one, so index 0 shows "
        // 1".
        e.Row.Header = $" {e.Row.GetIndex() + 1}"; // 先頭に半角スペースを入れる
    }

    #endregion
}
