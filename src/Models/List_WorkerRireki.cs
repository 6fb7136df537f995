namespace ObneRel.Models
{
    using System;
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// 作業者登録履歴リストModel
    /// </summary>
    public partial class List_WorkerRireki : ObservableObject
    {
        /// <summary>登録件数</summary>
        [ObservableProperty]
        private int torokuCount;
        /// <summary>登録日</summary>
        [ObservableProperty]
        private DateTime? torokuDate; 
        /// <summary>作業者数</summary>
        [ObservableProperty]
        private int userCount;
        /// <summary>元データのパス</summary>
        [ObservableProperty]
        private string gemboPath;
    }
}
