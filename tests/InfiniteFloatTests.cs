using Xunit;

public class InfiniteFloatTests
{
	static InfiniteFloat F(double value, long index = 0) => new InfiniteFloat(value, index);

	[Fact]
	public void Arithmetic()
	{
		Assert.Equal(5f, (F(2) + F(3)).ToFloat());
		Assert.Equal(-1f, (F(2) - 3f).ToFloat());
		Assert.Equal(7.5f, (2.5f * F(3)).ToFloat());
		Assert.Equal(0.25f, (1f / F(4)).ToFloat());
		// 大きな数でも仮数と指数で計算する
		var big = F(1.5, 40) * F(2, 30);
		Assert.Equal("3", (big / F(1, 70)).ToString());
		Assert.Equal("1", (F(1, 50) + F(1, 0) - F(1, 50) + 1f).ToString());
		// 整数の統計は +0.4 で持って切り捨てで読む
		var count = InfiniteFloat.CreateInstance(0.4f);
		for (int i = 0; i < 1000; i++) count += 1f;
		Assert.Equal(1000, count.FloorToInt());
	}

	[Fact]
	public void Comparison()
	{
		Assert.True(F(1, 20) > F(9, 19));
		Assert.True(F(-1, 20) < F(1));
		Assert.True(F(-1, 20) < F(-9, 19));
		Assert.True(F(3) >= 3f && F(3) <= 3f && F(2.9) < 3f);
		Assert.True(InfiniteFloat.Zero < InfiniteFloat.One);
		var point = F(5);
		point -= F(8);
		Assert.True(point < 0f);
		point.Reset();
		Assert.False(point < 0f);
	}

	[Fact]
	public void PowAndFloor()
	{
		Assert.Equal(1024f, F(2).Pow(10).ToFloat());
		Assert.Equal("1e3000", F(10).Pow(1000).Pow(3).ToString());
		Assert.True(F(1000).Pow(200) > F(9.99, 599) && F(1000).Pow(200) < F(1.01, 600));
		Assert.Equal(1f, F(7).Pow(0).ToFloat());
		Assert.Equal(12f, F(12.9).Floor().ToFloat());
		Assert.Equal(-13f, F(-12.1).Floor().ToFloat());
		Assert.Equal(0, F(5, -1).FloorToInt());
		var lerp = InfiniteFloat.Lerp(F(10), F(20), 0.5f);
		Assert.Equal(15f, lerp.ToFloat());
	}

	[Fact]
	public void UnitStrings()
	{
		Assert.Equal("2.8", InfiniteFloat.CreateInstance(2.8f).ToString());
		Assert.Equal("2", InfiniteFloat.CreateInstance(2.8f).ToStringInt());
		Assert.Equal("999", F(999).ToStringInt());
		Assert.Equal("1.23K", F(1234).ToString());
		Assert.Equal("12.3M", F(12345678).ToStringInt());
		Assert.Equal("123B", F(123456789012).ToString());
		Assert.Equal("1T", F(1, 12).ToString());
		Assert.Equal("1aa", F(1, 15).ToString());
		Assert.Equal("45.6ab", F(4.56, 19).ToString());
		Assert.Equal("-1.5K", F(-1500).ToString());
		Assert.Equal("{1.5K}", string.Format("{{{0}}}", F(1500)));
	}

	[Fact]
	public void ChineseStrings()
	{
		Assert.Equal("9999", F(9999).ToChineseNumeralsInt());
		Assert.Equal("0.5", F(0.5).ToChineseNumerals());
		Assert.Equal("1万2345", F(12345).ToChineseNumeralsInt());
		Assert.Equal("1億", F(100000001).ToChineseNumeralsInt());
		Assert.Equal("1億2345万", F(123456789).ToChineseNumerals());
		Assert.Equal("12兆3400億", F(1.234, 13).ToChineseNumeralsInt());
		Assert.Equal("1無量大数", F(1, 68).ToChineseNumeralsInt());
		Assert.Equal("1万無量大数", F(1, 72).ToChineseNumeralsInt());
		// 単位を渡すと 4 桁ごとにその単位を使い, 足りなければ最大の単位に重ねる
		var unit = new[] { "", "z", "o", "t", "i" };
		Assert.Equal("3o4500z", F(3.45, 8).ToChineseNumeralsInt(unit));
		Assert.Equal("1zi", F(1, 20).ToChineseNumeralsInt(unit));
		Assert.Equal("1万2345", 12345.ToChineseNumerals());
	}
}
