using System.IO;
using System.Text.Json;

namespace ObneRel.Services
{
    /// <summary>
    /// 設定ファイルの読み書き
    /// </summary>
    public class SettingsService
    {
        public static SettingsService Instance { get; } = new SettingsService();

        public string SettingsFilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "settings.json");

        /// <summary>Reads the file afresh on every call; a missing or unreadable file gives the defaults.</summary>
        public AppSettings LoadSettings()
        {
            try
            {
                // ReadWrite: the theme watcher reads while the UI thread may be saving
                using var stream = new FileStream(SettingsFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                return JsonSerializer.Deserialize<AppSettings>(stream) ?? new AppSettings();
            }
            catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
            {
            }
            return new AppSettings();
        }

        public void SaveSettings(AppSettings settings)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFilePath)!);
            File.WriteAllText(SettingsFilePath, JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
