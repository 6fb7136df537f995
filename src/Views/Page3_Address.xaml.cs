/*
 * Code-behind for the address page. It sets its view model as DataContext, lets Ctrl+wheel change
 * that view model's ZoomScale between 0.5 and 3.0 in steps of 0.05, and has two buttons that each
 * open a fixed web page.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObneRel.Services;

namespace ObneRel.Views
{
    public partial class Page3_Address : Page
    {
        private readonly SettingsService settingsService = SettingsService.Instance;

        public Page3_Address()
        {
            InitializeComponent();
            var viewModel = new ObneRel.ViewModels.Page3_AddressViewModel();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// ズーム用DataGrid_PreviewMouseWheel
        /// </summary>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Ctrl+wheel zooms and marks the event handled. A plain wheel event scrolls as
            // usual.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                var vm = (ObneRel.ViewModels.Page3_AddressViewModel)DataContext;

                // 回転方向に応じてズーム倍率を調整
                double zoomDelta = e.Delta > 0 ? 0.05 : -0.05;  // 上回転:拡大、下回転:縮小

                // ズーム倍率（最小50% 最大300%）
                vm.ZoomScale = Math.Clamp(vm.ZoomScale + zoomDelta, 0.5, 3.0);

                // DataGridにのみ適用　他の部分にも適用させるなら以下不要☆
                e.Handled = true;
            }
        }

        /// <summary>
        /// 国交省DL
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute makes the system open the URL in the default browser instead of
            // starting it as an executable.
            Process.Start(new ProcessStartInfo("https://dataset.address-br.digital.go.jp/search?categories=%252Fcategories%252F%25E5%2585%25A8%25E5%259B%25BD%25E3%2583%25AC%25E3%2583%2599%25E3%2583%25AB&tags=%25E7%2594%25BA%25E5%25AD%2597%25E3%2583%259E%25E3%2582%25B9%25E3%2582%25BF%25E3%2583%25BC") { UseShellExecute = true });
        }

        /// <summary>
        /// 郵政DL
        /// </summary>
        private void ButtonYusei_Click(object sender, RoutedEventArgs e)
        {
            // Opened the same way, through the shell's default browser.
            Process.Start(new ProcessStartInfo("https://www.post.japanpost.jp/zipcode/dl/utf-zip.html") { UseShellExecute = true });
        }
    }
}
