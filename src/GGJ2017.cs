using UnityEngine;

/// <summary>
/// Vector helpers for movement: "horizontal" is the x-z plane, y is up.
/// </summary>
public static class GGJ2017
{
	public static float GetHorizontalMagnitude(this Vector3 vector)
	{
		return Mathf.Sqrt(vector.x * vector.x + vector.z * vector.z);
	}

	public static Vector3 GetHorizontalNormal(this Vector3 vector)
	{
		return new Vector3(vector.x, 0f, vector.z).normalized;
	}

	/// <summary>
	/// Shortens the x-z part to at most maxLength and keeps y.
	/// </summary>
	public static Vector3 ClampVectorLengthHorizontal(Vector3 vector, float maxLength)
	{
		float length = vector.GetHorizontalMagnitude();
		if (length <= maxLength)
		{
			return vector;
		}
		float scale = maxLength / length;
		return new Vector3(vector.x * scale, vector.y, vector.z * scale);
	}

	/// <summary>
	/// Upward speed whose flight peaks at height under gravityY (v² = 2gh); not positive when
	/// gravity does not pull down.
	/// </summary>
	public static float ComputeVerticalSpeedForLaunch(float height, float gravityY)
	{
		float squaredSpeed = 2f * height * -gravityY;
		return squaredSpeed > 0f ? Mathf.Sqrt(squaredSpeed) : 0f;
	}
}
