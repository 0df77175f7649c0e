// Stand-in for the engine's standard GlowEffect image effect: only the members the game calls.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
	public Color glowTint = new Color(1f, 1f, 1f, 0f);
	public float glowIntensity = 1.5f;
	public float blurSpread = 0.7f;
}
