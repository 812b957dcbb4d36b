/*
 * Scales time per group. TimeManager keeps one GroupData for each TimeGroup value, created on
 * first use, holding that group's time scale, its registered animators and particle systems, and
 * its pending timers. Changing a group's scale sets animator speed and particle simulation speed
 * at once. Each frame, Update advances the group's timers by the frame time times that scale.
 * Waits and lerps come back as TimeManagedCoroutine handles, whose Remove takes the timer out of
 * its group before it finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeManagedCoroutine
{
	private System.Action removeAction;

	public TimeManagedCoroutine(System.Action removeAction)
	{
		this.removeAction = removeAction;
	}

	public void Remove()
	{
		removeAction();
		// Swapping in the empty action makes a second Remove do nothing.
		removeAction = ActionExtensions.EmptyAction;
	}
}

internal static class TimeManagedCoroutineExtensions
{
	/// <summary>
	/// コルーチンを停止する
	/// </summary>
	public static void StopCoroutine(this TimeManagedCoroutine coroutine)
	{
		// Lets callers stop a handle that was never created.
		if (coroutine == null)
		{
			return;
		}
		coroutine.Remove();
	}
}

public class TimeManager : SingletonMonoBehaviour<TimeManager>
{
	private Dictionary<int, GroupData> groupDictionary = new Dictionary<int, GroupData>();

	public class CoroutineWaitForSecondsData
	{
		protected float duration;
		protected System.Action callback;
		protected float timer;

		public CoroutineWaitForSecondsData(float duration, System.Action callback)
		{
			this.duration = duration;
			this.callback = callback;
		}

		/// <summary>
		/// Returns true once the accumulated time reaches duration, after running the callback;
		/// this tells GroupData.Update to drop the timer.
		/// </summary>
		public virtual bool Update(float deltaTime)
		{
			timer += deltaTime;

			if (timer < duration)
			{
				return false;
			}

			callback();
			return true;
		}
	}

	public class CoroutineLerpData : CoroutineWaitForSecondsData
	{
		private System.Action<float> lerpAction;

		public CoroutineLerpData(float duration, System.Action<float> lerpAction, System.Action callback) : base(duration, callback)
		{
			this.lerpAction = lerpAction;
		}

		public override bool Update(float deltaTime)
		{
			timer += deltaTime;

			if (timer < duration)
			{
				// Progress is timer over duration, e.g. duration 2 after 0.5 seconds gives 0.25;
				// the final step always passes exactly 1 before the callback.
				lerpAction(timer / duration);
				return false;
			}

			lerpAction(1);
			callback();
			return true;
		}
	}

	public class GroupData
	{
		private float timeScale = 1;

		private List<Animator> animatorList = new List<Animator>();

		private List<ParticleSystem> particleList = new List<ParticleSystem>();

		private List<CoroutineWaitForSecondsData> coroutineList = new List<CoroutineWaitForSecondsData>();

		public void Add(Animator animator)
		{
			animator.speed = timeScale;
			animatorList.Add(animator);
		}

		public void Remove(Animator animator)
		{
			// Removing an animator resets its speed to normal.
			animator.speed = 1;
			animatorList.Remove(animator);
		}

		public void Add(ParticleSystem particle)
		{
			var main = particle.main;
			main.simulationSpeed = timeScale;
			particleList.Add(particle);
		}

		public void Remove(ParticleSystem particle)
		{
			foreach (var it in particleList)
			{
				if (!it.Equals(particle))
				{
					continue;
				}
				particleList.Remove(it);
				break;
			}
		}

		public TimeManagedCoroutine CreateWaitForSeconds(float duration, System.Action callback)
		{
			var data = new CoroutineWaitForSecondsData(duration, callback);
			coroutineList.Add(data);

			// The handle's removal only takes this timer out of the list; removing one that has
			// already finished has no effect.
			return new TimeManagedCoroutine(() =>
			{
				coroutineList.Remove(data);
			});
		}

		public TimeManagedCoroutine CreateLerp(float duration, System.Action<float> lerpAction, System.Action callback)
		{
			var data = new CoroutineLerpData(duration, lerpAction, callback);
			coroutineList.Add(data);

			return new TimeManagedCoroutine(() =>
			{
				coroutineList.Remove(data);
			});
		}

		public void ChangeTimeScale(float timeScale)
		{
			this.timeScale = timeScale;
			foreach (var it in animatorList)
			{
				it.speed = timeScale;
			}
			foreach (var it in particleList)
			{
				var main = it.main;
				main.simulationSpeed = timeScale;
			}
		}

		public void Update(float deltaTime)
		{
			int index = 0;
			// With a scale of 0.5, a 0.02 second frame becomes 0.01 seconds for every timer in the
			// group.
			deltaTime *= timeScale;
			while (coroutineList.Count > index)
			{
				var data = coroutineList[index];
				var isComplete = data.Update(deltaTime);
				if (!isComplete)
				{
					// The index advances only when the item stays; a finished item is removed and
					// the next one slides into the same index.
					++index;
				}
				else
				{
					coroutineList.Remove(data);
				}
			}
		}
	}

	public void Add(TimeGroup group, Animator animator)
	{
		// Objects in TimeGroup.None are not registered, so their speed is left as is.
		if (group == TimeGroup.None)
		{
			return;
		}
		var index = (int)group;
		if (!groupDictionary.ContainsKey(index))
		{
			groupDictionary.Add(index, new GroupData());
		}

		groupDictionary[index].Add(animator);
	}

	public void Remove(TimeGroup group, Animator animator)
	{
		if (group == TimeGroup.None)
		{
			return;
		}

		var index = (int)group;
		groupDictionary[index].Remove(animator);
	}

	public void Add(TimeGroup group, ParticleSystem particle)
	{
		if (group == TimeGroup.None)
		{
			return;
		}
		var index = (int)group;
		if (!groupDictionary.ContainsKey(index))
		{
			groupDictionary.Add(index, new GroupData());
		}

		groupDictionary[index].Add(particle);
	}

	public void Remove(TimeGroup group, ParticleSystem particle)
	{
		if (group == TimeGroup.None)
		{
			return;
		}
		var index = (int)group;
		groupDictionary[index].Remove(particle);
	}

	public TimeManagedCoroutine CreateWaitForSeconds(TimeGroup group, float duration, System.Action callback)
	{
		var index = (int)group;
		if (!groupDictionary.ContainsKey(index))
		{
			groupDictionary.Add(index, new GroupData());
		}

		return groupDictionary[index].CreateWaitForSeconds(duration, callback);
	}

	public TimeManagedCoroutine CreateLerp(TimeGroup group, float duration, System.Action<float> lerpAction, System.Action callback)
	{
		var index = (int)group;
		if (!groupDictionary.ContainsKey(index))
		{
			groupDictionary.Add(index, new GroupData());
		}

		return groupDictionary[index].CreateLerp(duration, lerpAction, callback);
	}

	public void ChangeTimeScale(float timeScale, TimeGroup[] groupArray)
	{
		// A negative scale is ignored for the whole array.
		if (timeScale < 0)
		{
			return;
		}
		foreach (var it in groupArray)
		{
			if (it == TimeGroup.None)
			{
				continue;
			}

			ChangeTimeScale(timeScale, it);
		}
	}

	public void ChangeTimeScale(float timeScale, TimeGroup group)
	{
		if (group == TimeGroup.None)
		{
			return;
		}

		if (timeScale < 0)
		{
			return;
		}

		var index = (int)group;
		if (!groupDictionary.ContainsKey(index))
		{
			groupDictionary.Add(index, new GroupData());
		}

		groupDictionary[index].ChangeTimeScale(timeScale);
	}

	private void Update()
	{
		// 待ちや補間のコールバックが新しいグループを足しても回せるように写しを回す
		foreach (var it in new Dictionary<int, GroupData>(groupDictionary))
		{
			// Each group gets the same frame time and applies its own scale inside
			// GroupData.Update.
			it.Value.Update(Time.deltaTime);
		}
	}
}
