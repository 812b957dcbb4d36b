// Unity の MonoBehaviour の代役: コルーチン. メッセージ (Awake, Update, ...) は Host が反射で呼ぶ.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// 最初の yield まではその場で進める
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this };
			c.stack.Push(routine);
			Host.coroutines.Add(c);
			Host.Run(c);
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) Host.Stop(routine);
		}
	}
}
