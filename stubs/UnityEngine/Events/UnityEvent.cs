// Unity の UnityEngine.Events (UnityAction, UnityEvent) の代役. リスナーを登録順に呼ぶ.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		// 実行時に足したリスナーは Instantiate で写さない (Unity と同じ)
		[NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();

		protected void Add(Delegate call) => listeners.Add(call);
		/// <summary>
		/// Drops only the last matching registration, whereas Unity's RemoveListener removes every
		/// matching one.
		/// </summary>
		protected void Remove(Delegate call) { var i = listeners.LastIndexOf(call); if (i >= 0) listeners.RemoveAt(i); }
		// 呼んでいる間の追加・削除はその回には効かない
		protected Delegate[] Listeners => listeners.ToArray();

		public void RemoveAllListeners() => listeners.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>
		/// This parameterless event has no RemoveListener, unlike Unity's UnityEvent.
		/// </summary>
		public void AddListener(UnityAction call) => Add(call);
		public void Invoke() { foreach (UnityAction a in Listeners) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Listeners) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Listeners) a(arg0, arg1); }
	}
}
