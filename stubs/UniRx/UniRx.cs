// Stand-in for UniRx: only the LateUpdate trigger and the operators the code calls, handed on to System.Reactive.
using System;
using System.Reactive;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
	public static class Observable
	{
		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return System.Reactive.Linq.Observable.Select(source, selector);
		}

		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
		{
			return System.Reactive.Linq.Observable.DistinctUntilChanged(source);
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return System.ObservableExtensions.Subscribe(source, onNext);
		}
	}
}

namespace UniRx.Triggers
{
	public class ObservableLateUpdateTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> lateUpdate = new Subject<Unit>();

		private void LateUpdate()
		{
			lateUpdate.OnNext(Unit.Default);
		}

		private void OnDestroy()
		{
			lateUpdate.OnCompleted();
		}
	}

	public static class ObservableTriggerExtensions
	{
		/// <summary>
		/// A null component throws here, where UniRx returns an empty sequence; the trigger is
		/// found or added as in UniRx.
		/// </summary>
		public static IObservable<Unit> LateUpdateAsObservable(this Component component)
		{
			var trigger = component.GetComponent<ObservableLateUpdateTrigger>();
			if (trigger == null)
			{
				trigger = component.gameObject.AddComponent<ObservableLateUpdateTrigger>();
			}
			return trigger.lateUpdate;
		}
	}
}
