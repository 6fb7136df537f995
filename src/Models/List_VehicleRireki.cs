namespace ObneRel.Models
{
    using System;
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// 車両登録履歴リストModel
    /// </summary>
    public partial class List_VehicleRireki : ObservableObject
    {
        /// <summary>登録件数</summary>
        [ObservableProperty]
        private int torokuCount;
        /// <summary>登録日</summary>
        [ObservableProperty]
        private DateTime? torokuDate; 
        /// <summary>車両数</summary>
        [ObservableProperty]
        private int vehicleCount;
        /// <summary>元データのパス</summary>
        [ObservableProperty]
        private string gemboPath;
    }
}
