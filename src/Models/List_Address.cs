namespace ObneRel.Models
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// 住所録リストModel
    /// </summary>
    public partial class List_Address : ObservableObject
    {
        /// <summary>町字ID</summary>
        [ObservableProperty]
        private string _MachiazaId;
        /// <summary>住所</summary>
        [ObservableProperty]
        private string _Address;
        /// <summary>フリガナ</summary>
        [ObservableProperty]
        private string _Kana;
    }
}
