// Unity のシーン / プレハブのシリアライズデータの代役: 作ったコンポーネントの参照を埋め, Instantiate で複製する.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class SerializedFill
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly stubs = typeof(Object).Assembly;
		static readonly HashSet<Type> core = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };
		static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();

		internal static object New(Type t) => t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

		// Unity が保存できる型
		static bool Serializable(Type t) => Element(t) is Type e ? Serializable(e)
			: t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

		static bool Saved(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);

		// 保存されるフィールド (継承元の private も). 代役自身の型のフィールドは触らない
		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t.Assembly != stubs; t = t.BaseType)
				foreach (var f in t.GetFields(Declared)) if (Saved(f)) yield return f;
		}

		// 抽象型は具象型がただ一つのときだけ
		static Type Concrete(Type t)
		{
			if (!t.IsAbstract) return t;
			if (!concrete.TryGetValue(t, out var c))
			{
				var found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
				{
					try { return a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
				}).Where(x => !x.IsAbstract && t.IsAssignableFrom(x)).Take(2).ToArray();
				concrete[t] = c = found.Length == 1 ? found[0] : null;
			}
			return c;
		}

		static bool IsSingleton(Type t)
		{
			for (var b = t.BaseType; b != null; b = b.BaseType)
				if (b.IsGenericType && b.GetGenericTypeDefinition().Name == "SingletonMonoBehaviour`1") return true;
			return false;
		}

		internal static void Fill(Component c) => Fill(c, new List<object>());
		internal static void Fill(Component c, List<object> chain) => Fill(c, c.gameObject, chain);

		// null の参照を埋める. 既にある配列や [Serializable] の中身も埋める
		static void Fill(object o, GameObject owner, List<object> chain)
		{
			chain.Add(o);
			foreach (var f in Fields(o.GetType()))
			{
				var v = f.GetValue(o);
				if (v == null) { if ((v = Make(f.FieldType, f.Name, owner, chain)) != null) f.SetValue(o, v); }
				else if (v is IList list && !(v is Object))
				{
					var e = Element(v.GetType());
					for (var i = 0; i < list.Count; i++)
						if (list[i] == null) list[i] = Make(e, $"{f.Name}[{i}]", owner, chain);
						else Inner(list[i], owner, chain);
				}
				else Inner(v, owner, chain);
			}
			chain.RemoveAt(chain.Count - 1);
		}

		static void Inner(object v, GameObject owner, List<object> chain)
		{
			if (v.GetType().IsClass && !(v is string) && !(v is Object) && Serializable(v.GetType()) && !chain.Any(x => ReferenceEquals(x, v))) Fill(v, owner, chain);
		}

		static object Make(Type t, string name, GameObject owner, List<object> chain)
		{
			if (t == typeof(string)) return "";
			// A list field that is null gets two made elements when it holds Objects or
			// [Serializable] classes, whereas Unity gives an empty list.
			if (Element(t) is Type e)
			{
				// Object と [Serializable] の並びは 2 つ (横画面 / 縦画面の組), 値の並びは空
				var items = typeof(Object).IsAssignableFrom(e) || e.IsClass && e != typeof(string) && Serializable(e)
					? new[] { 0, 1 }.Select(i => Make(e, $"{name}[{i}]", owner, chain)).Where(x => x != null).ToArray() : new object[0];
				var list = t.IsArray ? Array.CreateInstance(e, items.Length) : (IList)Activator.CreateInstance(t);
				for (var i = 0; i < items.Length; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
				return list;
			}
			var reuse = chain.LastOrDefault(t.IsInstanceOfType);
			if (reuse != null) return reuse;
			// Unity leaves an unassigned Object reference null, but here it gets a new child
			// GameObject, component or empty asset.
			if (typeof(Object).IsAssignableFrom(t))
			{
				if ((t = Concrete(t)) == null) return null;
				if (IsSingleton(t))
				{
					var live = Host.Find(t);
					if (live == null) return null;
					try { return t.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) ?? live; }
					catch (Exception) { return live; }
				}
				if (t == typeof(GameObject)) return Child(owner, name);
				if (typeof(Component).IsAssignableFrom(t)) return Child(owner, name).Add(t, chain);
				var asset = (Object)New(t);
				asset.name = name;
				return asset;
			}
			// Unity saves no field of abstract plain-class type, but here the one concrete
			// subclass found is made.
			if (!t.IsClass || !Serializable(t) || (t = Concrete(t)) == null) return null;
			var o = New(t);
			Fill(o, owner, chain);
			return o;
		}

		static GameObject Child(GameObject owner, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		// ---- Instantiate ----

		// 階層ごと複製し, 複製内を指す参照は複製へ付け替える. 有効なら Awake / OnEnable を送る
		internal static Object Clone(Object original, Transform parent)
		{
			// A null original ends in a NullReferenceException here, whereas Unity's Instantiate
			// throws ArgumentException saying the object to instantiate is null.
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root;
			Host.building++;
			try
			{
				root = Copy(source, map, pairs);
				foreach (var (s, d) in pairs) CopyFields(s, d, map);
				root.name = source.name + "(Clone)";
				if (parent != null) root.transform.SetParent(parent, false);
			}
			finally { Host.building--; }
			Host.Refresh(root);
			return (Object)map[original];
		}

		static GameObject Copy(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name) { layer = s.layer, active = s.active };
			map[s] = g;
			foreach (var c in s.components)
			{
				var d = c is Transform ? g.transform : g.Add(c.GetType(), null, false);
				map[c] = d;
				pairs.Add((c, d));
			}
			foreach (var t in s.transform.children) Copy(t.gameObject, map, pairs).transform.SetParent(g.transform, false);
			return g;
		}

		static void CopyFields(Component s, Component d, Dictionary<object, object> map)
		{
			if (s is Transform st)
			{
				var dt = (Transform)d;
				(dt.localPosition, dt.localRotation, dt.localScale) = (st.localPosition, st.localRotation, st.localScale);
				((RectTransform)dt).sizeDelta = ((RectTransform)st).sizeDelta;
				return;
			}
			if (s is Behaviour b) ((Behaviour)d).enabledValue = b.enabledValue;
			CopyInto(s, d, map);
		}

		// 代役の型は全フィールド, ゲームの型は保存されるフィールドだけ写す
		static void CopyInto(object s, object d, Dictionary<object, object> map)
		{
			for (var t = s.GetType(); t != null && !core.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(Declared))
					if (t.Assembly == stubs ? !f.IsDefined(typeof(NonSerializedAttribute)) : Saved(f)) f.SetValue(d, CopyValue(f.GetValue(s), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out var m)) return m;
			if (v is Object) return v;
			var t = v.GetType();
			if (v is Array a)
			{
				var n = (Array)a.Clone();
				map[v] = n;
				for (var i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && (v is IList || v is IDictionary))
			{
				var n = Activator.CreateInstance(t);
				map[v] = n;
				if (v is IList l) foreach (var x in l) ((IList)n).Add(CopyValue(x, map));
				else foreach (DictionaryEntry x in (IDictionary)v) ((IDictionary)n)[CopyValue(x.Key, map)] = CopyValue(x.Value, map);
				return n;
			}
			if (t.Assembly != stubs && !Serializable(t)) return v;
			var o = New(t);
			map[v] = o;
			CopyInto(v, o, map);
			return o;
		}
	}
}
