// Stand-in for the MaterialDesignThemes package (MaterialDesignThemes.Wpf), which no registry here
// serves. It holds only the members ObneRel calls, written from those callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public interface ISnackbarMessageQueue
    {
        void Enqueue(object content);
    }

    /// <summary>Hands each message on to the Snackbar whose MessageQueue it is.</summary>
    public class SnackbarMessageQueue : ISnackbarMessageQueue
    {
        internal event Action<object>? MessageQueued;

        public void Enqueue(object content) => MessageQueued?.Invoke(content);
    }

    /// <summary>Shows each message of its queue in turn, for a few seconds each.</summary>
    public class Snackbar : Border
    {
        public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
            nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar), new PropertyMetadata(null, OnMessageQueueChanged));

        private readonly TextBlock _text = new() { Foreground = Brushes.White, Margin = new Thickness(16, 10, 16, 10), TextWrapping = TextWrapping.Wrap };
        private readonly Queue<object> _messages = new();
        private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(3) };

        public Snackbar()
        {
            Child = _text;
            Background = new SolidColorBrush(Color.FromRgb(0x32, 0x32, 0x32));
            CornerRadius = new CornerRadius(4);
            HorizontalAlignment = HorizontalAlignment.Center;
            Visibility = Visibility.Collapsed;
            _timer.Tick += (s, e) => ShowNext();
        }

        public SnackbarMessageQueue? MessageQueue
        {
            get => (SnackbarMessageQueue?)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }

        private static void OnMessageQueueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var snackbar = (Snackbar)d;
            if (e.OldValue is SnackbarMessageQueue oldQueue)
                oldQueue.MessageQueued -= snackbar.OnMessageQueued;
            if (e.NewValue is SnackbarMessageQueue newQueue)
                newQueue.MessageQueued += snackbar.OnMessageQueued;
        }

        private void OnMessageQueued(object content) => Dispatcher.BeginInvoke(() =>
        {
            _messages.Enqueue(content);
            if (!_timer.IsEnabled)
                ShowNext();
        });

        private void ShowNext()
        {
            _timer.Stop();
            if (_messages.Count == 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            _text.Text = _messages.Dequeue()?.ToString();
            Visibility = Visibility.Visible;
            _timer.Start();
        }
    }

    /// <summary>Icon control. The icon art is missing, so it draws nothing: a blank placeholder.</summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon));

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    public enum PackIconKind
    {
        AlphabeticalVariant,
        AlphabeticalVariantOff,
        AlphabeticCircle,
        DeleteAlert,
        NumericCircle,
    }

    /// <summary>Shows a dialog's content modally over the main window.</summary>
    public static class DialogHost
    {
        /// <summary>Closes the open dialog; its parameter becomes the result of Show.</summary>
        public static RoutedCommand CloseDialogCommand { get; } = new(nameof(CloseDialogCommand), typeof(DialogHost));

        /// <summary>
        /// Returns the parameter of CloseDialogCommand, or null when the window is closed otherwise.
        /// Every identifier shows over the main window.
        /// </summary>
        public static Task<object?> Show(object content, object identifier)
        {
            var window = new Window
            {
                Content = content,
                Owner = Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };
            object? result = null;
            window.CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) =>
            {
                result = e.Parameter;
                window.Close();
            }));
            window.ShowDialog();
            return Task.FromResult(result);
        }
    }
}
