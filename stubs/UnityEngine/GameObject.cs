// Unity の GameObject の代役: コンポーネントの入れ物, 有効状態, 所属シーン.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		// ルートの所属シーン名. null ならシーンに無いアセット (Resources のプレハブ)
		internal string scene;

		public Transform transform { get; }
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			scene = Host.CurrentScene;
			Host.roots.Add(this);
			// Every object gets a RectTransform here, whereas Unity gives a new GameObject a plain
			// Transform.
			transform = new RectTransform { gameObject = this };
			components.Add(transform);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null ? scene != null : transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Host.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Host.building++;
			Component c;
			try { c = Add(type, new List<object>()); }
			finally { Host.building--; }
			Host.Refresh(this);
			return c;
		}

		// RequireComponent を先に足し, シリアライズ参照を埋める (メッセージは呼び出し側が送る)
		internal Component Add(Type type, List<object> chain, bool fill = true)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
			{
				Debug.LogError($"Can't add component '{type.Name}' to {name} because such a component is already added to the game object!");
				return null;
			}
			if (fill) foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) Add(r.type, chain);
			var c = (Component)SerializedFill.New(type);
			c.gameObject = this;
			components.Add(c);
			if (fill) SerializedFill.Fill(c, chain);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			void Walk(GameObject go)
			{
				if (!includeInactive && !go.activeInHierarchy) return;
				list.AddRange(go.components.OfType<T>());
				foreach (var t in go.transform.children) Walk(t.gameObject);
			}
			Walk(this);
			return list.ToArray();
		}
	}
}
