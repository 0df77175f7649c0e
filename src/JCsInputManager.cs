/*
 * Keeps one persistent input helper across scene loads and offers static modifier-key checks that
 * read Input directly, so they work whether or not Instance is set.
 */
using System;
using UnityEngine;

[AddComponentMenu("Custom/Input Manager")]
public class JCsInputManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(JCsInputManager));
	
	private static JCsInputManager instance = null;
	
	public static JCsInputManager Instance
	{
		get { return instance; }
	}
	
	void Awake()
	{
		log.DebugFormat("{0}.Awake()", gameObject.name);
		if (instance != null && instance != this)
		{
			UnityEngine.Object.Destroy(this.gameObject);
		
			return;
		}
		
		instance = this;
	
		DontDestroyOnLoad(this.gameObject);
	}	

	public static bool InputCtrlKey
	{
		get
		{
	    	// Ctrl on either side counts on every platform; on the macOS player and web player
	    	// either Cmd key counts as well.
	    	return Input.GetKey("left ctrl") || Input.GetKey("right ctrl") ||
				(((Application.platform == RuntimePlatform.OSXWebPlayer) || (Application.platform == RuntimePlatform.OSXPlayer)) &&
		 		(Input.GetKey("left cmd") || Input.GetKey("right cmd")));
		}
	}

	public static bool InputShiftKey
	{
		get
		{
	    	return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		}
	}
}
