// Stand-in for the Windows API Code Pack dialogs (Microsoft.WindowsAPICodePack.Dialogs), which no
// registry here serves. The dialogs hand on to WPF's own Microsoft.Win32 file dialogs.
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel,
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        public string DisplayName { get; }

        public string ExtensionList { get; }
    }

    public abstract class CommonFileDialog : IDisposable
    {
        public string? Title { get; set; }

        public Collection<CommonFileDialogFilter> Filters { get; } = new();

        /// <summary>The file chosen by the last ShowDialog that returned Ok.</summary>
        public string FileName { get; private set; } = "";

        protected abstract FileDialog CreateDialog();

        public CommonFileDialogResult ShowDialog()
        {
            var dialog = CreateDialog();
            if (Title is not null)
                dialog.Title = Title;
            // ExtensionList goes into the WPF filter unchanged, so a list given as "csv" matches
            // no files here, whereas the Code Pack's filter turns bare extensions into *.csv
            // patterns.
            dialog.Filter = string.Join("|", Filters.Select(f => $"{f.DisplayName}|{f.ExtensionList}"));
            if (dialog.ShowDialog() != true)
                return CommonFileDialogResult.Cancel;
            FileName = dialog.FileName;
            return CommonFileDialogResult.Ok;
        }

        /// <summary>
        /// Does nothing here; the Code Pack's dialog releases its native dialog object on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        /// <summary>Only file picking (false) is handed on.</summary>
        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        public bool EnsureFileExists { get; set; }

        protected override FileDialog CreateDialog() =>
            new OpenFileDialog { Multiselect = Multiselect, CheckFileExists = EnsureFileExists };
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        public string? DefaultExtension { get; set; }

        public string? DefaultFileName { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool EnsureValidNames { get; set; }

        public bool OverwritePrompt { get; set; }

        protected override FileDialog CreateDialog() => new SaveFileDialog
        {
            DefaultExt = DefaultExtension,
            FileName = DefaultFileName,
            CheckPathExists = EnsurePathExists,
            ValidateNames = EnsureValidNames,
            OverwritePrompt = OverwritePrompt,
        };
    }
}
