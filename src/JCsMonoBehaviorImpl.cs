/*
 * Plain object that receives lifecycle calls forwarded from JCsMonoBehavior, plus the GameObject
 * that component belongs to.
 */
using UnityEngine;

public abstract class JCsMonoBehaviorImpl
{
	public GameObject gameObject;
	public abstract void Awake ();
	public abstract void Start ();
	public abstract void Update ();
	public abstract void LateUpdate ();
	public abstract void FixedUpdate ();
	public abstract void OnGUI();
}
