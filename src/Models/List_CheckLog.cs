namespace ObneRel.Models
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// チェックログリストModel
    /// </summary>
    public partial class List_CheckLog : ObservableObject
    {
        /// <summary>行番号（NGワードを含む行は先頭に★）</summary>
        [ObservableProperty]
        private string _RowNumber;
        /// <summary>NGワードを含む列とNGワード</summary>
        [ObservableProperty]
        private string _Message;
    }
}
