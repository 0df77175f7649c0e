/*
 * Destroys or deactivates this object when NetworkManager reports a standalone server, checking in
 * Awake and again every Update.
 */
using UnityEngine;

public class DisableOnServer : MonoBehaviour
{
    public bool destroyOnServer;

    private static readonly JCsLogger log = new JCsLogger(typeof(DisableOnServer));


    private void Awake()
    {
        DisableMe();
    }

    private void Update()
    {
        DisableMe();
    }

    private void DisableMe()
    {
        NetworkManager networkManager = NetworkManager.Instance;

        // With no NetworkManager instance nothing happens this call, and Update retries on the
        // next frame.
        if (networkManager != null
            && networkManager.isStandaloneServer
                && networkManager.isServerSimplified)
        {
            if (destroyOnServer)
            {
                log.DebugFormat("Destroying {0}", gameObject);
                Destroy(gameObject);
            }
            else
            {
                log.DebugFormat("Deactivating {0}", gameObject);
                gameObject.active = false;
            }
        }
    }
}
