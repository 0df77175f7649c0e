/*
 * Forwards each Unity lifecycle message to a separate implementation object that the subclass
 * creates in Awake.
 */
using UnityEngine;

public abstract class JCsMonoBehavior : MonoBehaviour
{
	protected JCsMonoBehaviorImpl implementation;

	protected abstract void InstantiateImplementation();

    void Awake ()
    {
		InstantiateImplementation();
		implementation.Awake();
		// Set after implementation.Awake runs, so that Awake cannot read gameObject unless
		// InstantiateImplementation set it.
		implementation.gameObject = base.gameObject;
    }

    void Start ()
    {
		implementation.Start();
    }
	
    void Update ()
    {
		implementation.Update();
    }
	
    void LateUpdate ()
    {
		implementation.LateUpdate();
    }
	
	void FixedUpdate()
	{
		implementation.FixedUpdate();
	}

	void OnGUI()
	{
		implementation.OnGUI();
	}
}
