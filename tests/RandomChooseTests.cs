using System.Collections.Generic;
using Xunit;

public class RandomChooseTests
{
	class Item : ChooseData
	{
		public string name;
	}

	[Fact]
	public void WeightedChoiceHonoursRatios()
	{
		var list = new List<Item>
		{
			new Item { name = "a", ratio = 1f },
			new Item { name = "b", ratio = 3f },
			new Item { name = "none", ratio = 0f },
			new Item { name = "c", ratio = 6f },
		};
		var random = new System.Random(1234);
		var counts = new Dictionary<string, int> { { "a", 0 }, { "b", 0 }, { "none", 0 }, { "c", 0 } };
		const int Draws = 20000;
		for (int i = 0; i < Draws; i++)
		{
			counts[list.RandomChooseRatio(random).name]++;
		}
		Assert.Equal(0, counts["none"]);
		Assert.InRange(counts["a"] / (double)Draws, 0.08, 0.12);
		Assert.InRange(counts["b"] / (double)Draws, 0.27, 0.33);
		Assert.InRange(counts["c"] / (double)Draws, 0.57, 0.63);
	}
}
