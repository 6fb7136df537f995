/*
 * Bindable worker row whose underscore fields the CommunityToolkit generator turns into
 * change-notifying properties with the underscore dropped, so _Name becomes Name.
 */
namespace ObneRel.Models
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// 作業者リストModel
    /// </summary>
    public partial class List_Worker : ObservableObject
    {
        [ObservableProperty]
        private string _Type;
        [ObservableProperty]
        private string _Name;
        [ObservableProperty]
        private string _Kana;
        /// <summary>
        /// Kept as text rather than a date; BirthDateConverter parses only the yyyyMMdd form and
        /// shows any other text as it stands.
        /// </summary>
        [ObservableProperty]
        private string _Birthday;
        [ObservableProperty]
        private string _Address;
        [ObservableProperty]
        private string _Company;
        [ObservableProperty]
        private string _Work;
        [ObservableProperty]
        private string _License;
        [ObservableProperty]
        private string _Gcode;
        [ObservableProperty]
        private string _Z1code;
        [ObservableProperty]
        private string _Z2code;
        [ObservableProperty]
        private string _Z3code;
        [ObservableProperty]
        private int _TorokuCount;

        /// <summary>
        /// Viewで日付表示する時に使用（和暦 or 西暦）
        /// </summary>
        [ObservableProperty]
        private bool _IsJapaneseEra;
    }
}
