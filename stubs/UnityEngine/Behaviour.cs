// Unity の Behaviour の代役: enabled の切り替えで OnEnable / OnDisable を送る.
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabledValue = true, awoken, started, onEnabled;

		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				Host.Sync(this);
			}
		}
	}
}
