/*
 * Checks that WidthHelper converts ASCII, the space and katakana both ways, leaving kanji and
 * hiragana unchanged.
 */
using ObneRel.Helper;
using Xunit;

namespace ObneRel.Tests;

public class WidthHelperTests
{
    [Fact]
    public void Conversion_CoversAsciiSpaceAndKatakanaWithVoicedMarks()
    {
        // ｶﾞ, two half-width characters, becomes the single character ガ.
        Assert.Equal("ＡＢＣ　１２３－ガパヴー", WidthHelper.ToFullWidth("ABC 123-ｶﾞﾊﾟｳﾞｰ"));
        Assert.Equal("ABC 123-ｶﾞﾊﾟｳﾞｰ", WidthHelper.ToHalfWidth("ＡＢＣ　１２３－ガパヴー"));
        // 漢字・ひらがなはそのまま
        Assert.Equal("山田が", WidthHelper.ToHalfWidth("山田が"));
        Assert.Equal("山田が", WidthHelper.ToFullWidth("山田が"));
    }
}
