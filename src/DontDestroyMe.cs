/*
 * Keeps one object per GameObject name alive across scene loads: the first to wake registers
 * itself and persists, and later objects with that name destroy themselves.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Custom/Don't Destroy Me On Load")]
public class DontDestroyMe : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(DontDestroyMe));
	
	private static Dictionary<string, DontDestroyMe> instances = new Dictionary<string, DontDestroyMe>();
	
	void Awake()
	{
		// In Unity a destroyed registered object compares equal to null, so a new object with that
		// name replaces it.
		if (instances.ContainsKey(gameObject.name) && instances[gameObject.name] != null && instances[gameObject.name] != this)
		{
			log.DebugFormat("Destroying obsolete instance: {0}", gameObject.name);
			Destroy(this.gameObject);
		
			return;
		}
		
		log.DebugFormat("Initializing singleton instance: {0}", gameObject.name);
		instances[gameObject.name] = this;
		
		DontDestroyOnLoad(this.gameObject);
	}
}
