/*
 * Code-behind for the vehicle page. It builds its own view model, handles Ctrl+wheel zoom, numbers
 * the grid rows, and batches column-width refreshes of the check-log grid when rows arrive. It
 * also gates cell editing so that editing needs a second click or a typed key, and it jumps
 * between ★ rows. It writes the new-vehicle rows to a CP932 CSV file and adds column-specific
 * convert items to the context menu. The field _isCellPreviouslySelected links the mouse-down,
 * key-down and beginning-edit handlers: the first two set it and the last one reads it.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using ObneRel.Models;
using ObneRel.ViewModels;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace ObneRel.Views
{
    public partial class Page2_Vehicle : Page
    {
        /// <summary>
        /// Holds the one-shot timer for the pending column resize. Each Add or Reset replaces it,
        /// so only the last change in a burst leads to a resize.
        /// </summary>
        private System.Timers.Timer? _resizeTimer;
        /// <summary>
        /// Set by the mouse-down and key-down handlers and read by BeginningEdit, which runs after
        /// them for the same user action.
        /// </summary>
        private bool _isCellPreviouslySelected;

        public Page2_Vehicle()
        {
            InitializeComponent();
            // The other handlers read this instance back from DataContext and cast it to this
            // view-model type.
            var viewModel = new Page2_VehicleViewModel();
            DataContext = viewModel;

            //生成した行を選択肢番号で検索するメソッド
            WeakReferenceMessenger.Default.Register<Page2_VehicleViewModel.SelectRowNoChangedMessage2>(this, (r, m) =>
            {
                // m.Value に含まれる行番号で検索・選択処理
                SelectRowByNumber(m.Value);
            });
        }

        /// <summary>
        /// ズーム用DataGrid_PreviewMouseWheel
        /// </summary>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Ctrl+wheel zooms. A plain wheel event is left unhandled, so the grid scrolls as
            // usual. For example, a scale of 2.98 plus 0.05 gives 3.03, which is clamped to 3.0.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                var vm = (Page2_VehicleViewModel)DataContext;

                // 回転方向に応じてズーム倍率を調整
                double zoomDelta = e.Delta > 0 ? 0.05 : -0.05;  // 上回転:拡大、下回転:縮小

                // ズーム倍率（最小50% 最大300%）
                vm.ZoomScale = Math.Clamp(vm.ZoomScale + zoomDelta, 0.5, 3.0);

                // DataGridにのみ適用　他の部分にも適用させるなら以下不要☆
                e.Handled = true;
            }
        }

        /// <summary>
        /// 行番号をカウントアップする
        /// </summary>
        private void DataGrid_LoadingRow(object? sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows " 1". The header is set each time WPF
            // loads a row, so it follows the row's current index.
            e.Row.Header = $" {e.Row.GetIndex() + 1}";
        }

        /// <summary>
        /// コレクション更新関連
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Ties the width refresh below to changes in CheckLog. Nothing happens here if
            // DataContext is not this view-model type.
            if (DataContext is Page2_VehicleViewModel viewModel)
            {
                // コレクションの変更通知を監視
                viewModel.CheckLog.CollectionChanged += CheckLog_CollectionChanged;
            }
        }

        /// <summary>
        /// CheckLogにコレクションの変更があれば列幅を再計算する
        /// </summary>
        private void CheckLog_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Reset and Add start a refresh. Remove, Replace and Move leave the column widths
            // as they are.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // 既存のタイマーをキャンセル
                _resizeTimer?.Stop();
                // Stopping and disposing the old timer drops its pending resize. For example, 50
                // adds within 100 ms give one resize 200 ms after the last add.
                _resizeTimer?.Dispose();

                // 新しいタイマーを0.2秒（200ms）後に設定（遅延実行）
                _resizeTimer = new System.Timers.Timer(200);
                _resizeTimer.AutoReset = false; // 1回だけ実行
                // Elapsed runs on a thread-pool thread, so the column changes are posted to the
                // dispatcher. Background priority lets pending layout and input work run first.
                _resizeTimer.Elapsed += (s, ev) =>
                {
                    // UIスレッド上で全列の幅をAutoに再設定することでレイアウトを再計算
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach (var column in Dg_CheckLog.Columns)
                        {
                            // 一度セル幅に合わせてから列幅を再計算させる
                            column.Width = new DataGridLength(1, DataGridLengthUnitType.SizeToCells);
                            // Assigning Auto to a column that is already Auto is no change and
                            // would not remeasure. Switching to SizeToCells first makes the Auto
                            // assignment take effect.
                            column.Width = DataGridLength.Auto;
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                };
                _resizeTimer.Start();
            }
        }

        /// <summary>
        /// セル編集は選択肢２回目で行う
        /// </summary>
        private void MyDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null) return;
            // This handler runs in the Preview phase, before the grid processes the click.
            // IsSelected therefore still shows the state from before this click selects the cell.
            var hitTestResult = VisualTreeHelper.HitTest(dataGrid, e.GetPosition(dataGrid));

            // クリックされた場所から遡って最も近い DataGridCell を探す
            DataGridCell? cell = null;
            if (hitTestResult?.VisualHit != null)
            {
                // Walks up the visual tree from the element that was hit, such as a TextBlock
                // inside the cell, to its DataGridCell.
                for (DependencyObject current = hitTestResult.VisualHit; current != null; current = VisualTreeHelper.GetParent(current))
                {
                    if (current is DataGridCell c)
                    {
                        cell = c;
                        break;
                    }
                }
            }

            if (cell != null)
            {
                // このマウスクリックで選択した「以前」に、すでにIsSelectedが true だったかを記録
                _isCellPreviouslySelected = cell.IsSelected;
            }
            else
            {
                // セル以外の場所をクリックした場合、フラグは false
                _isCellPreviouslySelected = false;
            }
        }

        /// <summary>
        /// First click on an unselected cell: the flag is false and the edit is cancelled. A second
        /// click on the now-selected cell: the flag is true and editing goes ahead.
        /// </summary>
        private void MyDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // 編集開始時にフラグが false なら（つまり、編集前の状態が非選択なら）
            // このクリックは「初回選択」のクリックと判断し、編集を中止
            if (!_isCellPreviouslySelected)
            {
                e.Cancel = true;
            }

            return;
        }

        private void MyDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null) return;

            // 英字・数字・テンキー・スペースキーはBeginEditを実行
            if ((e.Key >= Key.A && e.Key <= Key.Z) ||        // A～Z
                (e.Key >= Key.D0 && e.Key <= Key.D9) ||      // D0～D9
                (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                (e.Key == Key.Space))
            {
                // The flag is set before BeginEdit so that the BeginningEdit handler this call
                // raises does not cancel it. The key event is left unhandled.
                _isCellPreviouslySelected = true;
                dataGrid.BeginEdit();
            }
            else if (e.Key == Key.V && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                // ctrl+Vで貼り付けたら編集
                _isCellPreviouslySelected = true;
                dataGrid.BeginEdit();
            }
        }

        /// <summary>
        /// 生成箇所を番号で取得する
        /// </summary>
        private void SelectRowByNumber(int rowNumber)
        {
            // Does nothing unless ItemsSource is an ObservableCollection of List_Vehicle.
            var collection = Dg_NewVehicleData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<List_Vehicle>;
            if (collection == null) return;
            // The message carries a 1-based number, so 3 selects collection[2]. A value of 0, or
            // one above Count, is ignored.
            int index = rowNumber - 1;  // ★１スタート
            if (index < 0 || index >= collection.Count) return;

            // 該当行を選択してスクロール
            var targetItem = collection[index];
            Dg_NewVehicleData.SelectedItem = targetItem;
            // Selecting the item alone does not bring an off-screen row into view, so
            // ScrollIntoView follows.
            Dg_NewVehicleData.ScrollIntoView(targetItem);
        }

        /// <summary>
        /// ☆矢印を順に移動するときの関連メソッド
        /// </summary>
        private void Btn_UpJump_Click(object sender, RoutedEventArgs e)
        {
            ScrollToStar(Dg_CheckLog, true);
        }

        private void Btn_DownJump_Click(object sender, RoutedEventArgs e)
        {
            ScrollToStar(Dg_CheckLog, false);
        }

        /// <summary>
        /// Searches from the selected row toward one end and does not wrap. If no ★ row is found,
        /// the selection is unchanged. With nothing selected the start is Count going up or -1
        /// going down, so the whole list is searched. For example, with 10 rows and row 4 selected,
        /// up checks rows 3 to 0 and down checks rows 5 to 9.
        /// </summary>
        private void ScrollToStar(DataGrid dataGrid, bool scrollUp)
        {
            if (dataGrid.Items.Count == 0)
                return;

            // 現在の選択行（null の場合は最後または最初の位置として処理）
            int currentIndex = dataGrid.SelectedItem != null ? dataGrid.Items.IndexOf(dataGrid.SelectedItem) : (scrollUp ? dataGrid.Items.Count : -1);

            if (scrollUp)
            {
                // 上方向：現在の行より上の行を逆順に検索
                for (int i = currentIndex - 1; i >= 0; i--)
                {
                    // The ★ mark is looked for in the text of each item's RowNumber property, not
                    // in the cell shown on screen.
                    if (GetFirstColumnString(dataGrid.Items[i]).Contains("★"))
                    {
                        dataGrid.SelectedItem = dataGrid.Items[i];
                        dataGrid.ScrollIntoView(dataGrid.Items[i]);
                        break;
                    }
                }
            }
            else
            {
                // 下方向：現在の行より下の行を順番に検索
                for (int i = currentIndex + 1; i < dataGrid.Items.Count; i++)
                {
                    if (GetFirstColumnString(dataGrid.Items[i]).Contains("★"))
                    {
                        dataGrid.SelectedItem = dataGrid.Items[i];
                        dataGrid.ScrollIntoView(dataGrid.Items[i]);
                        break;
                    }
                }
            }
        }

        private string GetFirstColumnString(object rowItem)
        {
            // Reflection reads a property named RowNumber from any row type, and the value's
            // ToString is the text that is tested.
            return rowItem.GetType().GetProperty("RowNumber").GetValue(rowItem).ToString();
        }

        /// <summary>
        /// CSV作成
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ☆DataGrid の編集をコミット！
            Dg_NewVehicleData.CommitEdit(DataGridEditingUnit.Row, true);

            // The row edit committed above ensures that a value still being typed is already in
            // NewVehicleData when the rows are read. The default file name carries a timestamp to
            // the second.
            var dialog = new CommonSaveFileDialog
            {
                DefaultExtension = "csv",
                DefaultFileName = $"車両原簿_{DateTime.Now:yyyyMMddHHmmss}",
                EnsurePathExists = true,
                EnsureValidNames = true,
                OverwritePrompt = true
            };

            dialog.Filters.Add(new CommonFileDialogFilter("CSVファイル", "*.csv"));

            // A cancelled dialog returns before anything is built or written.
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;

            // CSVの保存
            if (DataContext is Page2_VehicleViewModel viewModel)
            {
                // 書き込みストリーム
                StringBuilder csvContent = new StringBuilder();

                // DataGrid の見出し
                csvContent.AppendLine("申請種別,登録番号,種別,車名,型式,初度登録年式,形状,車検証等有効期限,所有者,使用目的,使用ゲートコード");

                // The fields are written in the same order as the 11 header columns above, one
                // line per row of NewVehicleData.
                foreach (var row in viewModel.NewVehicleData)
                {
                    // A value that contains a comma, quote or line break is quoted, so the
                    // columns of that row stay in place.
                    string line = string.Join(",", new[] {
                        row.Type,
                        row.CarNo,
                        row.CarType,
                        row.Maker,
                        row.CarModel,
                        row.FirstYear,
                        row.CarShape,
                        row.CertificateLimit,
                        row.Owner,
                        row.Purpose,
                        row.Gcode
                    }.Select(Helper.CsvHelper.Field));
                    csvContent.AppendLine(line);
                }

                // CP932コードを使っているので必要な手順
                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
                var enc = Encoding.GetEncoding(932);

                // ☆ファイルに出力
                try
                {
                    // WriteAllText creates or replaces the whole file with the text built in
                    // memory.
                    File.WriteAllText(dialog.FileName, csvContent.ToString(), enc);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    // Only IO and access errors are caught and shown in the snackbar. Any other
                    // exception propagates, and the success message is shown only after the write
                    // returns.
                    viewModel.SnackbarMessageQueue.Enqueue("CSVを保存できませんでした: " + ex.Message);
                    return;
                }
                viewModel.SnackbarMessageQueue.Enqueue($"CSVを保存しました。");
            }
        }

        /// <summary>
        ///  ★DataGrid　ContextMenuOpening メソッド
        /// </summary>
        private void Dg_NewVehicleData_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null) return;

            // マウス座標を取得
            Point clickPoint = Mouse.GetPosition(dataGrid);
            // Hit-tests at the current mouse position to find the cell under the pointer.
            var hit = VisualTreeHelper.HitTest(dataGrid, clickPoint);
            var cell = FindParent<DataGridCell>(hit?.VisualHit);
            if (cell == null)
            {
                return;
            }

            // ヘッダー名を取得
            string headerText = cell.Column.Header?.ToString() ?? string.Empty;

            // ViewModel を取得
            if (DataContext is not Page2_VehicleViewModel viewModel)
                return;

            // DataGrid から既存の ContextMenu を取得
            var contextMenu = dataGrid.ContextMenu;
            if (contextMenu == null)
                return;

            // ※動的に追加されたメニュー項目候補（Tagで識別）
            for (int i = contextMenu.Items.Count - 1; i >= 0; i--)
            {
                if (contextMenu.Items[i] is MenuItem item &&
                    item.Tag is string tag &&
                    tag == "DynamicConvert")
                {
                    contextMenu.Items.RemoveAt(i);
                }
            }

            // マッピング辞書から実際のプロパティ名取得
            if (!viewModel.TryGetPropertyName(headerText, out string propName))
            {
                // 変換対象でなければメニューを追加しない
                return;
            }

            // 列名に応じて、CommandParameter を実際のプロパティ名に設定
            // 全角変換用メニュー
            MenuItem fullWidthMenu = new MenuItem
            {
                Header = headerText + ": 半角→全角変換",
                Command = viewModel.ConvertColumnToFullWidthCommand,
                CommandParameter = propName, // ★実際に変換したいプロパティ名を渡す
                Tag = "DynamicConvert"
            };
            fullWidthMenu.Icon = new MaterialDesignThemes.Wpf.PackIcon()
            {
                Kind = MaterialDesignThemes.Wpf.PackIconKind.AlphabeticCircle,
                Foreground = (Brush)Application.Current.Resources["MaterialDesign.Brush.Primary"]
            };

            // 半角変換用メニュー
            MenuItem halfWidthMenu = new MenuItem
            {
                Header = headerText + ": 全角→半角変換",
                Command = viewModel.ConvertColumnToHalfWidthCommand,
                CommandParameter = propName,
                Tag = "DynamicConvert"
            };
            halfWidthMenu.Icon = new MaterialDesignThemes.Wpf.PackIcon()
            {
                Kind = MaterialDesignThemes.Wpf.PackIconKind.NumericCircle,
                Foreground = (Brush)Application.Current.Resources["MaterialDesign.Brush.Primary"]
            };

            // 動的に生成したものはContextMenuの上に出るのでここで表示位置を直す
            contextMenu.Items.Insert(0, halfWidthMenu);
            // Both items are inserted at index 0, half-width first, so the full-width item ends up
            // on top, the half-width item second, and the static items below them.
            contextMenu.Items.Insert(0, fullWidthMenu);
        }

        /// <summary>
        /// Returns the child itself if it is already of type T, or null if the walk reaches the
        /// tree root without a match.
        /// </summary>
        private static T? FindParent<T>(DependencyObject? child) where T : DependencyObject
        {
            while (child != null && !(child is T))
            {
                child = VisualTreeHelper.GetParent(child);
            }
            return child as T;
        }
    }


}
