// Fakes of the few WPF pieces (and the WPF-only stand-ins) that the view models and services touch,
// so that they run here without WPF. Nothing else belongs in this file.
using MaterialDesignThemes.Wpf;

namespace System.Windows
{
    public enum WindowState { Normal, Minimized, Maximized }

    public class Application
    {
        public static Application Current { get; } = new();

        public Threading.Dispatcher Dispatcher { get; } = new();
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>Runs each invoked action in its place, on the caller's thread; a test can hold one back with it.</summary>
        public static Action<Action>? Around { get; set; }

        public void Invoke(Action action) => (Around ?? (a => a()))(action);
    }
}

namespace MaterialDesignThemes.Wpf
{
    public interface ISnackbarMessageQueue
    {
        void Enqueue(object content);
    }

    /// <summary>Records the messages.</summary>
    public class SnackbarMessageQueue : ISnackbarMessageQueue
    {
        public List<object> Messages { get; } = new();

        public void Enqueue(object content) => Messages.Add(content);
    }

    public enum PackIconKind { DeleteAlert }

    public static class DialogHost
    {
        /// <summary>What the next dialog answers, as its OK ("True") or キャンセル ("False") button would.</summary>
        public static object? Answer { get; set; }

        public static Task<object?> Show(object content, object identifier) => Task.FromResult(Answer);
    }
}

namespace ObneRel.Views.UserControls
{
    public class Dialog_Confirm
    {
        public string Message { get; set; } = "";

        public PackIconKind IconKind { get; set; }
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { Ok, Cancel }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList) { }
    }

    public class CommonOpenFileDialog : IDisposable
    {
        /// <summary>The file the next dialog returns; null cancels it.</summary>
        public static string? NextFile { get; set; }

        public string? Title { get; set; }
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        public bool EnsureFileExists { get; set; }
        public List<CommonFileDialogFilter> Filters { get; } = new();
        public string FileName { get; private set; } = "";

        public CommonFileDialogResult ShowDialog()
        {
            if (NextFile is null)
                return CommonFileDialogResult.Cancel;
            FileName = NextFile;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose() { }
    }
}
