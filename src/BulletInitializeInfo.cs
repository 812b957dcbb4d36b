/*
 * Serialized launch settings for a bullet: spawn offset, base velocity, a random spread angle and
 * lifetime.
 */
using System;
using UnityEngine;

[Serializable]
public class BulletInitializeInfo
{
	[SerializeField] private Vector3 instantiatePivot;
	[SerializeField] private Vector2 velocity;
	[SerializeField] private float randomAngle;
	[SerializeField] private float lifeTime = 2.0f;

	public Vector3 InstantiatePivot {
		get {
			return instantiatePivot;
		}
	}

	public Vector2 Velocity {
		get {
			// Each read rotates the velocity by a fresh random angle in [-randomAngle,
			// randomAngle] degrees, so two reads can differ.
			return velocity.RotateDeg(UnityEngine.Random.Range(-randomAngle, randomAngle));
		}
		set {
			velocity = value;
		}
	}

	public float RandomAngle {
		get {
			return randomAngle;
		}
		set {
			randomAngle = value;
		}
	}

	public float LifeTime {
		get {
			return lifeTime;
		}
	}
}
