// Unity の LayerMask の代役. 組み込みレイヤーのほか, プロジェクトのレイヤー名は初めて聞かれた順に 8 番から割り当てる.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
		};

		public static int NameToLayer(string layerName)
		{
			lock (layers)
			{
				// Unity returns -1 for a layer name that is not defined, but this adds the name
				// with a new number: the first unknown name gets 8, the next 9.
				if (!layers.TryGetValue(layerName, out var layer)) layers[layerName] = layer = 8 + layers.Count - 5;
				return layer;
			}
		}
	}
}
