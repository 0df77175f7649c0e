/*
 * Stores settings either in Unity's PlayerPrefs or, after LoadDataFromServer, in an in-memory
 * string dictionary. Every typed setter and getter branches on that flag, and in dictionary mode
 * ints and floats go through their string forms. Colors and rects are split into one float key per
 * component, and bools are stored as 1 or 0. The first instance's Awake makes it the shared
 * Instance and keeps it across scene loads; later copies destroy their GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GamePreferences : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(GamePreferences));
	
	public static GamePreferences Instance
	{
		get { return instance; }
	}

	private bool					loadedDataFromServer;
	private Dictionary<string,string> serverValues;

	private static GamePreferences instance;

	void Awake()
	{
		log.DebugFormat("{0}.Awake()", gameObject.name);
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
		
			// Destroy takes effect later in the frame, so this return is what keeps the copy from
			// registering itself.
			return;
		}
		
		instance = this;
		
		DontDestroyOnLoad(this.gameObject);
		
		log.DebugFormat("{0}.Awake() finished", gameObject.name);
	}

	public void LoadDataFromServer(string username,string password)
	{
		// All later reads and writes go to this new empty dictionary, so values already in
		// PlayerPrefs are no longer read, and a second call drops everything stored since the
		// first.
		serverValues = new Dictionary<string,string>();
		loadedDataFromServer = true;
	}

	public bool HasLoadedDataFromServer{
		get{
			return loadedDataFromServer;
		}
	}

	public void SetColor(string key, Color color)
	{
		// A key "hud" becomes "hud.r", "hud.g", "hud.b" and "hud.a"; GetColor reads the same four
		// keys, and each missing one falls back to the matching default component.
		SetFloat(String.Format("{0}.r", key), color.r);
		SetFloat(String.Format("{0}.g", key), color.g);
		SetFloat(String.Format("{0}.b", key), color.b);
		SetFloat(String.Format("{0}.a", key), color.a);
	}
	
	public Color GetColor(string key, Color defVal)
	{
		Color color = new Color(
			GetFloat(String.Format("{0}.r", key), defVal.r),
			GetFloat(String.Format("{0}.g", key), defVal.g),
			GetFloat(String.Format("{0}.b", key), defVal.b),
			GetFloat(String.Format("{0}.a", key), defVal.a)
		);
		
		return color;
	}
	
	public void SetRect(string key, Rect rect)
	{
		SetFloat(String.Format("{0}.x", key), rect.x);
		SetFloat(String.Format("{0}.y", key), rect.y);
		SetFloat(String.Format("{0}.width", key), rect.width);
		SetFloat(String.Format("{0}.height", key), rect.height);
	}
	
	public Rect GetRect(string key, Rect defVal)
	{
		Rect rect = new Rect(
			GetFloat(String.Format("{0}.x", key), defVal.x),
			GetFloat(String.Format("{0}.y", key), defVal.y),
			GetFloat(String.Format("{0}.width", key), defVal.width),
			GetFloat(String.Format("{0}.height", key), defVal.height)
		);
		
		return rect;
	}
	
	public void SetBool(string key, bool val)
	{
		SetInt(key, val ? 1 : 0);
	}

	public bool GetBool(string key, bool defVal)
	{
		// Only a stored 1 reads as true, so a stored 2 gives false; a missing key uses the default
		// mapped to 1 or 0.
		return (GetInt(key, defVal ? 1 : 0) == 1);
	}

	public void SetInt(string key, int val)
	{
		if( loadedDataFromServer ){
			SetString(key, val.ToString());
		} else{
			PlayerPrefs.SetInt(key, val);	
		}
	}

	public int GetInt(string key, int defVal)
	{
		if( loadedDataFromServer ){
			// The default goes through ToString, so a missing key parses back to defVal.
			return Int32.Parse(GetString(key, defVal.ToString()));
		} else {
			return PlayerPrefs.GetInt(key, defVal);	
		}
	}
	
	public void SetFloat(string key, float val)
	{
		if( loadedDataFromServer ){
			SetString(key, val.ToString());
		} else {
			PlayerPrefs.SetFloat(key, val);	
		}
	}

	public float GetFloat(string key, float defVal)
	{
		if( loadedDataFromServer ){
			return Single.Parse(GetString(key, defVal.ToString()));
		} else {
			return PlayerPrefs.GetFloat(key, defVal);	
		}
	}
	
	public void SetString(string key, string val)
	{
		if(loadedDataFromServer){
			serverValues[key] = val.ToString();
		} else {
			PlayerPrefs.SetString(key, val);	
		}
	}

	public string GetString(string key, string defVal)
	{
		if( loadedDataFromServer ){
			if( serverValues.ContainsKey(key) ){
				return serverValues[key];
			} else {
				return defVal;
			}
		}else {
			return PlayerPrefs.GetString(key, defVal);	
		}
		
	}
	
}
