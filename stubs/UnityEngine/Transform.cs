// Unity の Transform / RectTransform の代役: 親子関係と位置, 回転, 拡大 (ワールド値は親の移動と拡大, 回転を合成).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent => parentValue;
		public Transform root => parentValue == null ? this : parentValue.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>
		/// Unity's lossyScale is public; here it is private.
		/// </summary>
		Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

		public Vector3 position
		{
			get => parentValue == null ? localPosition : parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition);
			set => localPosition = parentValue == null ? value : Divide(Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position), parentValue.lossyScale);
		}

		public Quaternion rotation
		{
			get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
			set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
		}

		static Vector3 Divide(Vector3 v, Vector3 s) => new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);

		public void SetParent(Transform parent) => SetParent(parent, true);

		// worldPositionStays なら位置, 回転, 拡大の見た目を保つ
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var (pos, rot, scale) = (position, rotation, lossyScale);
			var scene = root.gameObject.scene;
			Detach();
			parentValue = parent;
			if (parent != null) parent.children.Add(this);
			else if (scene != null) { gameObject.scene = scene; Host.roots.Add(gameObject); }
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
			}
			Host.Refresh(gameObject);
		}

		internal void Detach()
		{
			if (parentValue != null) parentValue.children.Remove(this);
			else Host.roots.Remove(gameObject);
			parentValue = null;
		}

		public void SetSiblingIndex(int index)
		{
			// Unity also reorders root objects within their scene; here a Transform without a
			// parent ignores the call.
			if (parentValue == null) return;
			var list = parentValue.children;
			list.Remove(this);
			list.Insert(Math.Clamp(index, 0, list.Count), this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		// pivot は中央
		public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
	}
}
