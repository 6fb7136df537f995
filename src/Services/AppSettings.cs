/*
 * Holds the settings serialized to settings.json; a property missing from the file keeps the
 * default given here. Paths default to an AppData folder beside the executable, with the address
 * book in its own AddressBook subfolder, which the settings page scans for other .db files.
 */
using System.IO;
using System.Windows;

namespace ObneRel.Services
{
    /// <summary>
    /// AppData\settings.json に保存する設定
    /// </summary>
    public class AppSettings
    {
        private static readonly string AppDataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData");

        public string AddressBookPath { get; set; } = Path.Combine(AppDataFolder, "AddressBook", "AddressBook.db");

        public string NGDictionaryPath { get; set; } = Path.Combine(AppDataFolder, "NGDictionary.db");

        public string AddressBookCreationTime { get; set; } = "-";

        /// <summary>
        /// 1.0 means 100%; EntryPageViewModel shows it with the P0 format.
        /// </summary>
        public double ZoomScale { get; set; } = 1.0;

        /// <summary>個別票作成ツール (IDCMS.ApplicationForm_Koji.exe) のパス</summary>
        public string IDcardTIAPath { get; set; } = "";

        public double WindowLeft { get; set; } = 100;

        public double WindowTop { get; set; } = 100;

        public double WindowWidth { get; set; } = 1280;

        public double WindowHeight { get; set; } = 800;

        public WindowState WindowState { get; set; } = WindowState.Normal;

        /// <summary>テーマカラー（MaterialDesignColors のスウォッチ名）</summary>
        public string PrimaryColor { get; set; } = "Blue";
    }
}
