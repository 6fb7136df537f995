/*
 * Multi-value binding converter that shows a yyyyMMdd birthday string in Japanese-era form or in
 * Western form, depending on a bool passed as the second value. Input it cannot handle falls back
 * to the raw first value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ObneRel.Converter;

/// <summary>
/// 誕生日の日付を和暦表示へ変換するコンバータ
/// </summary>
public class BirthDateConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length < 2)
            return "";

        // 誕生日の文字列(yyyyMMdd想定)
        var birthStr = values[0] as string;

        // 和暦or西暦かを示す bool
        if (birthStr is not null
            && values[1] is bool isJapaneseEra
            && DateTime.TryParseExact(birthStr,
                                      "yyyyMMdd",
                                      null,
                                      DateTimeStyles.None,
                                      out var d))
        {
            if (isJapaneseEra)
            {
                // 和暦に変換
                var jp = new CultureInfo("ja-JP");
                jp.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                // With the Japanese calendar, gg prints the era name and y the year within that
                // era, so 19900115 becomes 平成2年1月15日.
                return d.ToString("ggy年M月d日", jp);
            }
            else
            {
                // 西暦表記
                return d.ToString("yyyyMMdd");
            }
        }
        // Reached when the text is null, the second value is not a bool, or parsing fails; a
        // non-string first value comes back unchanged.
        return values[0] ?? "";
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // Only the first binding receives the edited text; the era flag binding is left untouched.
        return new object[] { value, Binding.DoNothing };
    }
}
