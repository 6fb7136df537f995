namespace ObneRel.Helper;

/// <summary>
/// CSV 出力用
/// </summary>
public static class CsvHelper
{
    /// <summary>カンマ・ダブルクォート・改行を含む値はダブルクォートで囲み、中の " は "" にする</summary>
    public static string Field(string? value) =>
        value is not null && value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0
            ? "\"" + value.Replace("\"", "\"\"") + "\""
            : value ?? "";
}
