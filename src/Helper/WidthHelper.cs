/*
 * Converts text between half-width and full-width forms. ASCII from ! to ~ shifts by the fixed
 * offset 0xFEE0, space maps to U+3000, and katakana and punctuation map through two parallel
 * strings matched by position. Voiced sound marks are merged into the previous character by
 * Unicode composition when widening, and split out by decomposition when narrowing.
 */
using System.Text;

namespace ObneRel.Helper;

/// <summary>
/// 半角⇔全角の変換（ASCII、スペース、カタカナ）
/// </summary>
public static class WidthHelper
{
    // U+FF61～U+FF9F の半角カナと、同じ並びの全角文字
    private const string HalfKana = "｡｢｣､･ｦｧｨｩｪｫｬｭｮｯｰｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜﾝﾞﾟ";
    /// <summary>
    /// FullKana[k] must be the full-width match for HalfKana[k], so both strings need the same
    /// length and order.
    /// </summary>
    private const string FullKana = "。「」、・ヲァィゥェォャュョッーアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワン゛゜";

    /// <summary>半角→全角。濁点・半濁点は前の文字と合わせて1文字にする（ｶﾞ→ガ）</summary>
    public static string ToFullWidth(string text)
    {
        var sb = new StringBuilder(text.Length);
        foreach (var c in text)
        {
            if (c == ' ')
            {
                sb.Append('\u3000');
            }
            else if (c >= '!' && c <= '~')
            {
                sb.Append((char)(c + 0xFEE0));
            }
            else if ((c == 'ﾞ' || c == 'ﾟ') && sb.Length > 0
                     && (sb[^1] + (c == 'ﾞ' ? "\u3099" : "\u309A")).Normalize(NormalizationForm.FormC) is { Length: 1 } composed)
            {
                // Example: ｶ has already become カ, and then ﾞ plus U+3099 composes to ガ, which
                // replaces it. If composition does not give one character, the mark falls through
                // to the table and becomes ゛.
                sb[^1] = composed[0];
            }
            else
            {
                int k = HalfKana.IndexOf(c);
                sb.Append(k >= 0 ? FullKana[k] : c);
            }
        }
        return sb.ToString();
    }

    /// <summary>全角→半角。濁音・半濁音は2文字にする（ガ→ｶﾞ）</summary>
    public static string ToHalfWidth(string text)
    {
        var sb = new StringBuilder(text.Length);
        foreach (var c in text)
        {
            // Table hits such as ア or ー win first. Otherwise a voiced kana such as ガ decomposes to
            // カ plus U+3099 and is written as ｶﾞ.
            int k = FullKana.IndexOf(c);
            var decomposed = c.ToString().Normalize(NormalizationForm.FormD);
            if (c == '\u3000')
                sb.Append(' ');
            else if (c >= '！' && c <= '～')
                sb.Append((char)(c - 0xFEE0));
            else if (k >= 0)
                sb.Append(HalfKana[k]);
            else if (decomposed.Length == 2 && (k = FullKana.IndexOf(decomposed[0])) >= 0 && decomposed[1] is '\u3099' or '\u309A')
                sb.Append(HalfKana[k]).Append(decomposed[1] == '\u3099' ? 'ﾞ' : 'ﾟ');
            else
                sb.Append(c);
        }
        return sb.ToString();
    }
}
