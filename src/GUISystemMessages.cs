using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game messages shown for a few seconds, flashing HUD icons and full-screen fades; survives
/// level loads.
/// </summary>
public class GUISystemMessages : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(GUISystemMessages));

	private static GUISystemMessages instance;

	public static GUISystemMessages Instance
	{
		get { return instance; }
	}

	public float messageSeconds = 5f;
	/// <summary>
	/// One per HUDIcon value, in enum order.
	/// </summary>
	public Texture2D[] hudIcons;
	public float iconFlashSeconds = 0.5f;
	/// <summary>
	/// White texture stretched over the screen by the FadeToWhite effect.
	/// </summary>
	public Texture2D screenEffectTexture;

	/// <summary>
	/// Messages with the time they expire, oldest first.
	/// </summary>
	private Queue<KeyValuePair<float, string>> messages = new Queue<KeyValuePair<float, string>>();
	private List<HUDIcon> flashingIcons = new List<HUDIcon>();
	private bool hasScreenEffect;
	private bool screenEffectFadeIn;
	private float screenEffectStart;
	private float screenEffectSeconds;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void ShowGameMessage(string msg)
	{
		log.Info(msg);
		messages.Enqueue(new KeyValuePair<float, string>(Time.realtimeSinceStartup + messageSeconds, msg));
	}

	public void ShowHUDIconFlash(HUDIcon[] icons)
	{
		foreach (HUDIcon icon in icons)
		{
			if (!flashingIcons.Contains(icon))
			{
				flashingIcons.Add(icon);
			}
		}
	}

	public void HideHUDIconFlash(HUDIcon icon)
	{
		flashingIcons.Remove(icon);
	}

	/// <summary>
	/// Fades the screen into the effect over the given seconds (fadeIn), or out of it. A faded-in
	/// effect stays until the next level is loaded.
	/// </summary>
	public void SetScreenShader(ScreenEffect effect, float seconds, bool fadeIn)
	{
		log.DebugFormat("Screen effect {0} over {1} s, fade in: {2}", effect, seconds, fadeIn);
		hasScreenEffect = true;
		screenEffectFadeIn = fadeIn;
		screenEffectStart = Time.realtimeSinceStartup;
		screenEffectSeconds = seconds;
	}

	void OnLevelWasLoaded(int level)
	{
		hasScreenEffect = false;
	}

	void OnGUI()
	{
		float now = Time.realtimeSinceStartup;
		while (messages.Count > 0 && messages.Peek().Key <= now)
		{
			messages.Dequeue();
		}

		GUILayout.BeginArea(new Rect(Screen.width / 4, 10, Screen.width / 2, Screen.height / 2));
		foreach (KeyValuePair<float, string> message in messages)
		{
			GUILayout.Label(message.Value);
		}
		GUILayout.EndArea();

		// Icons show in the first half of each flash period.
		if ((int)(now / iconFlashSeconds) % 2 == 0)
		{
			for (int i = 0; i < flashingIcons.Count; i++)
			{
				GUI.Label(new Rect(10 + i * 74, Screen.height - 74, 64, 64), hudIcons[(int)flashingIcons[i]]);
			}
		}

		if (hasScreenEffect)
		{
			float progress = Mathf.Clamp((now - screenEffectStart) / screenEffectSeconds, 0f, 1f);
			if (!screenEffectFadeIn && progress >= 1f)
			{
				hasScreenEffect = false;
				return;
			}
			GUI.color = new Color(1f, 1f, 1f, screenEffectFadeIn ? progress : 1f - progress);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), screenEffectTexture);
			GUI.color = Color.white;
		}
	}
}
