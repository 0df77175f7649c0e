// Stand-in for the engine's standard MotionBlur image effect: only the members the game calls.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public float blurAmount = 0.8f;
}
