// UnityEngine.Object の代役: 名前, 破棄済みを null と等しく扱う比較, 複製と破棄. 破棄したものに触れたときの MissingReferenceException.
using System;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// ToString uses the short type name, as in "Cube (GameObject)", whereas Unity writes the
		/// full name, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => $"{name} ({GetType().Name})";

		// フレームの終わりに破棄する
		public static void Destroy(Object obj) => Host.QueueDestroy(obj);
		public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

		/// <summary>
		/// Unity's DontDestroyOnLoad works only on a root GameObject or a component on one, but
		/// here any object moves its whole root hierarchy to the kept scene.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.scene = Host.DontDestroyScene;
		}

		public static T FindObjectOfType<T>() where T : Object => Host.Find(typeof(T)) as T;

		public static T Instantiate<T>(T original) where T : Object => (T)SerializedFill.Clone(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)SerializedFill.Clone(original, parent);
	}

	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException(string message) : base(message) { }
	}
}
