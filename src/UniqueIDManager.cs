/*
 * Hands out process-wide identifiers from a lazily created singleton, counting down through
 * negative numbers. It refuses to issue IDs on a networked client unless the caller forces local
 * creation.
 */
using System;


public class UniqueIDManager
{
	private static readonly JCsLogger log = new JCsLogger(typeof(UniqueIDManager));

	private static UniqueIDManager instance = null;
	public static UniqueIDManager Instance
	{
		get
		{
			if( instance == null )
				instance = new UniqueIDManager();
			return instance;
		}
	}


	private int lastID = -1;

	
	public int NewUniqueID()
	{
		return NewUniqueID( false );
	}


	public int NewUniqueID( bool forceLocal )
	{
		if( NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive && !NetworkManager.Instance.IsStandaloneServer && !forceLocal )
		    throw new ApplicationException( "Cannot create unique IDs on the client in multiplayer mode!" );

        // Post-decrement means the first call returns -1, the next returns -2, and so on, so IDs
        // from this manager are always negative.
        int id = lastID--;
		log.DebugFormat( "Creating new unique identifier: {0}", id );
		return id;
	}

}
