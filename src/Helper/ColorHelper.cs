/*
 * Looks up a Material Design swatch by case-insensitive name and picks the primary hue whose name,
 * with Primary removed, parses to the requested shade number. It returns that hue as hex text or
 * as a brush. ApplyThemeColors writes ten brushes, for shades 50 through 900, into the application
 * resources under the keys Primary50Brush to Primary900Brush, so anything that looks up those keys
 * gets the new color.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MaterialDesignColors;

namespace ObneRel.Helper;

public static class ColorHelper
{
    /// <summary>
    /// 指定された色名と濃さから16進数カラーコードを取得。
    /// </summary>
    public static string GetMaterialColor(string colorName, int shade)
    {
        // A new SwatchesProvider is built on every call, and the first swatch whose name matches
        // is used; with no match the method returns black.
        var swatch = new SwatchesProvider().Swatches
                    .FirstOrDefault(s => s.Name.Equals(colorName, System.StringComparison.OrdinalIgnoreCase));

        if (swatch is not null)
        {
            // A hue named Primary500 reduces to 500 and matches shade 500; hue names that do not
            // parse as integers after the removal are skipped.
            var hue = swatch.PrimaryHues
                            .FirstOrDefault(h => int.TryParse(h.Name.Replace("Primary", ""), out int s) && s == shade);

            if (hue is not null)
                return ColorToHex(hue.Color);
        }

        // 見つからない場合はデフォルトで黒
        return "#000000";
    }

    private static string ColorToHex(System.Windows.Media.Color color)
    {
        // Alpha comes first, so opaque red gives #FFFF0000, eight digits, unlike the six-digit
        // black fallback below.
        return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    /// <summary>
    /// 指定された色名と濃さから SolidColorBrush を生成。
    /// </summary>
    public static SolidColorBrush GetMaterialBrush(string colorName, int shade)
    {
        // Blank names return transparent before any swatch lookup; the hex method has no such
        // check.
        if(string.IsNullOrWhiteSpace(colorName))
            return new SolidColorBrush(System.Windows.Media.Colors.Transparent);

        var swatch = new SwatchesProvider().Swatches
            .FirstOrDefault(s => string.Equals(s.Name, colorName, System.StringComparison.OrdinalIgnoreCase));

        if (swatch is not null)
        {
            var hue = swatch.PrimaryHues
                .FirstOrDefault(h => int.TryParse(h.Name.Replace("Primary", ""), out var s) && s == shade);

            if (hue is not null)
            {
                // Hueから色を取り出してブラシ化
                return new SolidColorBrush(hue.Color);
            }
        }

        // 見つからない場合は透明
        return new SolidColorBrush(System.Windows.Media.Colors.Transparent);
    }

    /// <summary>
    ///  PrimaryColor が変更されたときに、50～900 のすべての Primary シェードを更新
    /// </summary>
    /// <param name="primaryColorName">メインの色</param>
    public static void ApplyThemeColors(string primaryColorName)
    {
        // メインカラーが指定されていなかったら標準（Blue）にする
        if (string.IsNullOrWhiteSpace(primaryColorName))
        {
            // This is only a swatch name; if no swatch matches it, every shade below still
            // resolves to a transparent brush.
            primaryColorName = "Blue";
        }
        // Primary50Brush など (50, 100, 200, ... 900) を同じメインカラーで塗る
        var resources = Application.Current.Resources;

        // Each assignment replaces the resource entry; a shade with no matching hue stores a
        // transparent brush rather than leaving the old color.
        resources["Primary50Brush"] = GetMaterialBrush(primaryColorName, 50);
        resources["Primary100Brush"] = GetMaterialBrush(primaryColorName, 100);
        resources["Primary200Brush"] = GetMaterialBrush(primaryColorName, 200);
        resources["Primary300Brush"] = GetMaterialBrush(primaryColorName, 300);
        resources["Primary400Brush"] = GetMaterialBrush(primaryColorName, 400);
        resources["Primary500Brush"] = GetMaterialBrush(primaryColorName, 500);
        resources["Primary600Brush"] = GetMaterialBrush(primaryColorName, 600);
        resources["Primary700Brush"] = GetMaterialBrush(primaryColorName, 700);
        resources["Primary800Brush"] = GetMaterialBrush(primaryColorName, 800);
        resources["Primary900Brush"] = GetMaterialBrush(primaryColorName, 900);
    }
}
