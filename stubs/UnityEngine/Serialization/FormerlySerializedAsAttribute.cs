// Unity の UnityEngine.Serialization.FormerlySerializedAsAttribute の代役 (旧フィールド名の印. 読み込むシーンファイルが無いので使わない).
using System;

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		/// <summary>
		/// oldName is dropped; Unity exposes it.
		/// </summary>
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
