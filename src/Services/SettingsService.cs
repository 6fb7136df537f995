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
                if (File.Exists(SettingsFilePath))
                    return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(SettingsFilePath)) ?? new AppSettings();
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
