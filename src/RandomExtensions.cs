/*
 * Random picks from a list, uniform by index or weighted by each item's ratio; both weighted
 * overloads turn their random source into a number in [0, 1] and pass it to ChooseRatio.
 */
using System.Collections.Generic;

/// <summary>
/// リストからの抽選
/// </summary>
public static class RandomExtensions
{
	public static T RandomChoose<T>(this IList<T> self)
	{
		return self[UnityEngine.Random.Range(0, self.Count)];
	}

	public static T RandomChoose<T>(this IList<T> self, int seed)
	{
		return self[new System.Random(seed).Next(self.Count)];
	}

	/// <summary>
	/// ratio の重みで抽選する。
	/// </summary>
	public static T RandomChooseRatio<T>(this IList<T> self) where T : ChooseData
	{
		return self.ChooseRatio(UnityEngine.Random.value);
	}

	public static T RandomChooseRatio<T>(this IList<T> self, System.Random random) where T : ChooseData
	{
		return self.ChooseRatio((float)random.NextDouble());
	}

	static T ChooseRatio<T>(this IList<T> self, float value) where T : ChooseData
	{
		float total = 0f;
		foreach (var data in self)
		{
			total += data.ratio;
		}
		// Maps the number onto the total weight and subtracts weights in order until one covers
		// it: ratios 1 and 3 with value 0.5 give point 2, which passes the first item and lands on
		// the second.
		var point = value * total;
		foreach (var data in self)
		{
			if (point < data.ratio)
			{
				return data;
			}
			point -= data.ratio;
		}
		// 誤差で残った場合は最後のもの
		return self[self.Count - 1];
	}
}
