using UnityEngine;

/// <summary>
/// Interpolations with easing.
/// </summary>
public class Mathfx
{
	/// <summary>
	/// Eases in and out: slow at both ends.
	/// </summary>
	public static float Hermite(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
	}

	/// <summary>
	/// Overshoots the end and swings back to it.
	/// </summary>
	public static float Berp(float start, float end, float value)
	{
		value = Mathf.Clamp(value, 0.0f, 1.0f);
		value = value + Mathf.Sin(value * Mathf.PI * 3.0f) * (1.0f - value) * 0.3f;
		return start + (end - start) * value;
	}
}
