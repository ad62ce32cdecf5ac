/*
 * Gives helpers for signed angles and tweening. GetSignedAngle returns the angle from v1 to v2,
 * signed by which side of axis their cross product lies on. The easing functions map elapsed time
 * over a duration onto a value between from and to.
 */
using UnityEngine;

public static class ValbeMex
{
	public static float GetSignedAngle(Vector3 v1, Vector3 v2, Vector3 axis)
	{
		float angle = Vector3.Angle(v1.normalized, v2.normalized);

		// Mathf.Sign returns 1 for 0, so parallel vectors or a perpendicular axis count as
		// positive.
		float sign = Mathf.Sign(Vector3.Dot(axis, Vector3.Cross(v1.normalized, v2.normalized)));

		float signed_angle = sign * angle;

		// This folds the result into -180 to 180, but -180 becomes 180: a sign of -1 with an angle
		// of 180 gives -180 + 360 = 180.
		signed_angle = (signed_angle + 360) % 360;
		return signed_angle > 180 ? signed_angle - 360 : signed_angle;
	}

	//From easings.net
	public static float Linear(float from, float to, float currentTime, float duration)
	{
		return ((to - from) * currentTime / duration) + from;
	}

	public static float SineIn(float from, float to, float currentTime, float duration)
	{
		float c = to - from;
		return (-c * Mathf.Cos(currentTime / duration * (Mathf.PI / 2))) + c + from;
	}

	public static float ExpoInOut(float from, float to, float currentTime, float duration)
	{
		float c = to - from;
		float t = currentTime / duration;
		// Both ends are returned exactly, because the exponential terms give about 0.0005 of the
		// range at t = 0 instead of 0. At t = 0.5, 2^0 / 2 gives the midpoint.
		if (t == 0 || t == 1)
			return c * t + from;
		if (t < 0.5f)
			return (c) * Mathf.Pow(2, 20 * t - 10) / 2 + from;
		return (c) * (2 - Mathf.Pow(2, -20 * t + 10)) / 2 + from;
	}

	public static float SineOut(float from, float to, float currentTime, float duration)
	{
		float c = to - from;
		return c * Mathf.Sin(currentTime / duration * (Mathf.PI / 2)) + from;
	}
}
