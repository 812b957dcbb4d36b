// Unity の Animator の代役. パラメーターを覚えるだけで, 何も再生しない.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public class Animator : Behaviour
	{
		[System.NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public float speed = 1f;
		public AnimatorUpdateMode updateMode;

		/// <summary>
		/// Any name is stored; Unity warns when no such parameter exists.
		/// </summary>
		public void SetTrigger(string name) => parameters[name] = true;
		public void ResetTrigger(string name) => parameters[name] = false;
		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetInteger(string name, int value) => parameters[name] = value;
	}
}
