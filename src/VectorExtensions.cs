/*
 * Returns vectors with one component replaced, drops z, gives squared length, rotates 2D vectors
 * and measures the signed angle between a heading and a target direction.
 */
using System;
using UnityEngine;

/// <summary>
/// ベクトルの一部変更と回転
/// </summary>
public static class VectorExtensions
{
	public static Vector3 SetX(this Vector3 self, float x)
	{
		// self is a struct copy, so the caller's vector is unchanged and the result must be used.
		self.x = x;
		return self;
	}

	public static Vector3 SetY(this Vector3 self, float y)
	{
		self.y = y;
		return self;
	}

	public static Vector3 SetZ(this Vector3 self, float z)
	{
		self.z = z;
		return self;
	}

	public static Vector2 ToVector2(this Vector3 self)
	{
		return new Vector2(self.x, self.y);
	}

	/// <summary>
	/// 平方根をとらない長さ (比較用)
	/// </summary>
	public static float MagnitudeNotSqrt(this Vector3 self)
	{
		return self.x * self.x + self.y * self.y + self.z * self.z;
	}

	/// <summary>
	/// 反時計回りに回す。
	/// </summary>
	public static Vector2 RotateRad(this Vector2 self, float radian)
	{
		var cos = MathF.Cos(radian);
		var sin = MathF.Sin(radian);
		// Standard rotation matrix: (1, 0) rotated by π/2 gives (0, 1).
		return new Vector2(self.x * cos - self.y * sin, self.x * sin + self.y * cos);
	}

	public static Vector2 RotateDeg(this Vector2 self, float degree)
	{
		return self.RotateRad(degree * Mathf.Deg2Rad);
	}

	/// <summary>
	/// 目標への向きから見た進行方向の角度 (ラジアン、反時計回りが正)。-角度だけ回すと目標を向く。
	/// </summary>
	public static float ForwardToTargetPositionAngle(this Vector2 self, Vector2 forward, Vector2 target)
	{
		var x = target.x - self.x;
		var y = target.y - self.y;
		// Atan2 of the cross and dot products of the to-target vector and forward: target on the
		// +x side with forward (0, 1) gives π/2.
		return MathF.Atan2(x * forward.y - y * forward.x, x * forward.x + y * forward.y);
	}
}
