/*
 * Tests InfiniteFloat, a number held as a mantissa times a power of ten, through its arithmetic,
 * flooring, comparison and three string forms: plain, letter suffix and Japanese numerals.
 */
using Xunit;

// 仕事の数 (ポイント, HP, コスト, 統計) が頼る大きな数: 仮数と指数の計算, 比べ方, 表示
public class InfiniteFloatTests
{
	/// <summary>
	/// Builds value × 10^index. With the default index 0, the value is taken as it is.
	/// </summary>
	static InfiniteFloat F(double value, long index = 0) => new InfiniteFloat(value, index);

	[Fact]
	public void ArithmeticComparisonAndStrings()
	{
		Assert.Equal(-1f, (F(2) - 3f).ToFloat());
		// 1.5e40 × 2e30 = 3e70, and dividing by 1e70 leaves 3, so the indices add when multiplying
		// and subtract when dividing.
		Assert.Equal("3", (F(1.5, 40) * F(2, 30) / F(1, 70)).ToString());
		// The 1 added to 1e50 is absorbed. Subtracting 1e50 then leaves 0, and the final + 1 gives
		// "1", not "2".
		Assert.Equal("1", (F(1, 50) + F(1, 0) - F(1, 50) + 1f).ToString());
		// 整数の統計は +0.4 で持って切り捨てで読む
		var count = InfiniteFloat.CreateInstance(0.4f);
		for (int i = 0; i < 1000; i++) count += 1f;
		Assert.Equal(1000, count.FloorToInt());
		// 10^1000 cubed is 10^3000, far beyond the range of double, yet it keeps an exact index.
		Assert.Equal("1e3000", F(10).Pow(1000).Pow(3).ToString());
		Assert.Equal(-13f, F(-12.1).Floor().ToFloat());

		// When the indices differ, the index decides before the mantissa: 1e20 beats 9e19. For
		// negative values the order reverses.
		Assert.True(F(1, 20) > F(9, 19));
		Assert.True(F(-1, 20) < F(-9, 19));
		Assert.True(F(3) >= 3f && F(3) <= 3f && F(2.9) < 3f);

		Assert.Equal("2", InfiniteFloat.CreateInstance(2.8f).ToStringInt());
		// 1234 shows three significant digits with K. 4.56e19 is 45.6 × 10^18 and shows as 45.6
		// with the suffix ab.
		Assert.Equal("1.23K", F(1234).ToString());
		Assert.Equal("45.6ab", F(4.56, 19).ToString());
		Assert.Equal("-1.5K", F(-1500).ToString());
		// Japanese numerals group digits by four: 123456789 is 1億 and 2345万, with the trailing
		// 6789 dropped.
		Assert.Equal("1億2345万", F(123456789).ToChineseNumerals());
		// 1e72 = 10^4 × 10^68, so it prints as 1万 of the 10^68 unit.
		Assert.Equal("1万無量大数", F(1, 72).ToChineseNumeralsInt());
	}
}
