/*
 * Represents large numbers as a double mantissa times a power of ten, and restores one normalized
 * shape after every construction. All operators build their results through the constructor, so
 * Compare can rank by sign, then index, then mantissa. The text methods find the leading digit and
 * rescale with Scaled, then group digits by three with letter suffixes or by four with a unit
 * array.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

/// <summary>
/// float では桁あふれする大きな数 (ポイント, ダメージ, コスト). value × 10^index で表す.
/// 10^15 未満は index 0 のまま double で正確に計算し, それ以上は value を 15 桁 (10^14 以上 10^15 未満) にそろえる.
/// </summary>
[DataContract]
public struct InfiniteFloat
{
	/// <summary>
	/// Once index is above zero the mantissa stays in [1e14, 1e15), so every index-0 number is
	/// smaller than any number with a higher index.
	/// </summary>
	const double Limit = 1e15;

	// 単位 (3 桁ごと). T の次は aa, ab ... zz
	static readonly string[] Units = { "", "K", "M", "B", "T" };

	// 漢数字の単位 (4 桁ごと)
	static readonly string[] ChineseUnits = { "", "万", "億", "兆", "京", "垓", "秭", "穣", "溝", "澗", "正", "載", "極", "恒河沙", "阿僧祇", "那由他", "不可思議", "無量大数" };

	[DataMember]
	double value;

	/// <summary>
	/// Never negative after Normalize, and zero for every magnitude under 1e15.
	/// </summary>
	[DataMember]
	long index;

	/// <summary>
	/// Example: (1e16, 0) becomes (1e14, 2), and (123, 5) becomes (1.23e7, 0).
	/// </summary>
	public InfiniteFloat(double value, long index)
	{
		this.value = value;
		this.index = index;
		Normalize();
	}

	public static InfiniteFloat Zero => new InfiniteFloat();

	public static InfiniteFloat One => new InfiniteFloat(1, 0);

	public static InfiniteFloat CreateInstance(float value)
	{
		return new InfiniteFloat(value, 0);
	}

	public static InfiniteFloat Lerp(InfiniteFloat a, InfiniteFloat b, float t)
	{
		// With a = 0, b = 10 and t = 0.5 the result is 5; a t outside 0..1 is clamped.
		return a + (b - a) * Math.Clamp(t, 0f, 1f);
	}

	void Normalize()
	{
		// Zero always gets index 0; NaN and infinity are returned unchanged.
		if (value == 0 || !double.IsFinite(value))
		{
			if (value == 0) index = 0;
			return;
		}
		// 先頭の桁を 10^14 の位にそろえる. ただし index は負にしない
		var shift = Math.Max(-index, (long)Math.Floor(Math.Log10(Math.Abs(value))) - 14);
		if (shift != 0)
		{
			value = shift > 0 ? value / Math.Pow(10, shift) : value * Math.Pow(10, -shift);
			index += shift;
		}
		// 丸め誤差で範囲を外れたときの補正
		if (Math.Abs(value) >= Limit)
		{
			value /= 10;
			index++;
		}
		else if (index > 0 && Math.Abs(value) < Limit / 10)
		{
			value *= 10;
			index--;
		}
	}

	/// <summary>
	/// 10^power を単位とした値
	/// </summary>
	double Scaled(long power)
	{
		// Example: value 1.23e14, index 3 and power 15 give 123.
		return value * Math.Pow(10, index - power);
	}

	/// <summary>
	/// 先頭の桁の位 (1234 なら 3)
	/// </summary>
	long Digit => value == 0 ? 0 : index + (long)Math.Floor(Math.Log10(Math.Abs(value)));

	public InfiniteFloat Pow(int n)
	{
		if (n < 0) return One / Pow(-n);
		var result = One;
		var x = this;
		// Square-and-multiply: n = 5 (binary 101) multiplies in x and x^4, and a negative n uses
		// the reciprocal.
		for (; n > 0; n >>= 1, x *= x)
		{
			if ((n & 1) != 0) result *= x;
		}
		return result;
	}

	/// <summary>
	/// 小数点以下を切り捨てる (10^15 以上は整数なのでそのまま)
	/// </summary>
	public InfiniteFloat Floor()
	{
		// With index above zero the magnitude is at least 1e15, so there is no fraction to drop.
		return index > 0 ? this : new InfiniteFloat(Math.Floor(value), 0);
	}

	public int FloorToInt()
	{
		return (int)Math.Floor(Scaled(0));
	}

	public float ToFloat()
	{
		return (float)Scaled(0);
	}

	public void Reset()
	{
		value = 0;
		index = 0;
	}

	static int Compare(InfiniteFloat a, InfiniteFloat b)
	{
		// With equal signs a larger index means a larger magnitude, and this order is flipped for
		// negatives; equal indices fall back to comparing mantissas.
		var sign = Math.Sign(a.value);
		if (sign != Math.Sign(b.value)) return sign.CompareTo(Math.Sign(b.value));
		if (a.index != b.index) return a.index.CompareTo(b.index) * sign;
		return a.value.CompareTo(b.value);
	}

	public static InfiniteFloat operator +(InfiniteFloat a, InfiniteFloat b)
	{
		// a takes the larger index, and b is shifted down to it.
		if (a.index < b.index) (a, b) = (b, a);
		// 桁が離れすぎた小さい方は誤差に消える
		if (a.index - b.index > 20) return a;
		return new InfiniteFloat(a.value + b.value / Math.Pow(10, a.index - b.index), a.index);
	}

	public static InfiniteFloat operator -(InfiniteFloat a, InfiniteFloat b)
	{
		return a + new InfiniteFloat(-b.value, b.index);
	}

	public static InfiniteFloat operator *(InfiniteFloat a, InfiniteFloat b)
	{
		return new InfiniteFloat(a.value * b.value, a.index + b.index);
	}

	public static InfiniteFloat operator /(InfiniteFloat a, InfiniteFloat b)
	{
		return new InfiniteFloat(a.value / b.value, a.index - b.index);
	}

	public static InfiniteFloat operator +(InfiniteFloat a, float b) => a + new InfiniteFloat(b, 0);
	public static InfiniteFloat operator +(float a, InfiniteFloat b) => new InfiniteFloat(a, 0) + b;
	public static InfiniteFloat operator -(InfiniteFloat a, float b) => a - new InfiniteFloat(b, 0);
	public static InfiniteFloat operator *(InfiniteFloat a, float b) => a * new InfiniteFloat(b, 0);
	public static InfiniteFloat operator *(float a, InfiniteFloat b) => new InfiniteFloat(a, 0) * b;
	public static InfiniteFloat operator *(InfiniteFloat a, double b) => a * new InfiniteFloat(b, 0);
	public static InfiniteFloat operator /(InfiniteFloat a, float b) => a / new InfiniteFloat(b, 0);
	public static InfiniteFloat operator /(float a, InfiniteFloat b) => new InfiniteFloat(a, 0) / b;

	public static bool operator <(InfiniteFloat a, InfiniteFloat b) => Compare(a, b) < 0;
	public static bool operator >(InfiniteFloat a, InfiniteFloat b) => Compare(a, b) > 0;
	public static bool operator <=(InfiniteFloat a, InfiniteFloat b) => Compare(a, b) <= 0;
	public static bool operator >=(InfiniteFloat a, InfiniteFloat b) => Compare(a, b) >= 0;
	public static bool operator <(InfiniteFloat a, float b) => a < new InfiniteFloat(b, 0);
	public static bool operator >(InfiniteFloat a, float b) => a > new InfiniteFloat(b, 0);
	public static bool operator <=(InfiniteFloat a, float b) => a <= new InfiniteFloat(b, 0);
	public static bool operator >=(InfiniteFloat a, float b) => a >= new InfiniteFloat(b, 0);

	#region 文字列
	/// <summary>
	/// 単位つき (1.23K, 45.6M ...). 1000 未満は小数 2 桁まで
	/// </summary>
	public override string ToString()
	{
		return ToUnitString(false);
	}

	/// <summary>
	/// 単位つき. 1000 未満は整数
	/// </summary>
	public string ToStringInt()
	{
		return ToUnitString(true);
	}

	/// <summary>
	/// 漢数字の単位つき (1億2345万). 1万未満は小数 2 桁まで
	/// </summary>
	public string ToChineseNumerals()
	{
		return ToChineseString(ChineseUnits, false);
	}

	/// <summary>
	/// 漢数字の単位つき. 1万未満は整数
	/// </summary>
	public string ToChineseNumeralsInt()
	{
		return ToChineseString(ChineseUnits, true);
	}

	/// <summary>
	/// 漢数字の単位の代わりに unit (4 桁ごと, [0] は 1 の位) を使う
	/// </summary>
	public string ToChineseNumeralsInt(string[] unit)
	{
		return ToChineseString(unit, true);
	}

	static string Small(double value, bool isInt)
	{
		// isInt floors to an integer; otherwise up to two decimals are shown, so 1.5 prints as "1"
		// or "1.5".
		return isInt ? Math.Floor(value).ToString("0", CultureInfo.InvariantCulture) : value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	// 桁をずらした誤差 (45.5999...) で表示の桁が減らないように切り捨てる
	static double FloorDisplay(double value)
	{
		// Example: 122.9999999999999 becomes 123, not 122.
		return Math.Floor(value * (1 + 1e-12));
	}

	string ToUnitString(bool isInt)
	{
		if (value < 0) return "-" + new InfiniteFloat(-value, index).ToUnitString(isInt);
		var digit = Digit;
		if (digit < 3) return Small(Scaled(0), isInt);
		var k = digit / 3;
		// 有効数字 3 桁で切り捨て (1.23K, 12.3K, 123K)
		var m = Scaled(k * 3);
		// Example: 12345 has Digit 4, so k = 1, m = 12.345 and p = 10, and floor(123.45) / 10
		// prints "12.3K".
		var p = Math.Pow(10, 2 - digit % 3);
		return (FloorDisplay(m * p) / p).ToString("0.##", CultureInfo.InvariantCulture) + UnitName(k);
	}

	static string UnitName(long k)
	{
		if (k < Units.Length) return Units[k];
		k -= Units.Length;
		// k = 5 gives "aa" and k = 6 gives "ab"; from k = 681 the text falls back to "e" plus the
		// exponent, as in "e2043".
		if (k < 26 * 26) return ((char)('a' + k / 26)).ToString() + (char)('a' + k % 26);
		return "e" + (k + Units.Length) * 3;
	}

	string ToChineseString(string[] unit, bool isInt)
	{
		if (value < 0) return "-" + new InfiniteFloat(-value, index).ToChineseString(unit, isInt);
		// Digits are grouped by four: 123456789 has Digit 8, so k = 2.
		var k = Digit / 4;
		if (k == 0) return Small(Scaled(0), isInt);
		// 単位が足りない分は最大の単位の前に数を重ねる (1万京)
		var top = unit.Length - 1;
		// Beyond the last unit, the count of that unit is formatted recursively, so with the
		// default array 1e72 prints "1万" followed by the last unit.
		if (k > top) return new InfiniteFloat(value, index - top * 4).ToChineseString(unit, true) + unit[top];
		// 上の 2 つの位だけ (1億2345万)
		var upper = FloorDisplay(Scaled((k - 1) * 4));
		var high = Math.Floor(upper / 10000);
		var low = upper - high * 10000;
		var text = high.ToString("0", CultureInfo.InvariantCulture) + unit[k];
		return low > 0 ? text + low.ToString("0", CultureInfo.InvariantCulture) + unit[k - 1] : text;
	}
	#endregion
}
