/*
 * Stand-in for the iCloud plug-in (the iOS native iCloud bridge): the enums and callback types that
 * iCloudManager and iCloudExample name. There is no cloud here; nothing of the plug-in is called,
 * so only these types are given.
 */
public static class iCloud
{
	/// <summary>
	/// FILE_ADD and FILE_REMOVED are named in iCloudExample's comments.
	/// </summary>
	public enum SyncEvent
	{
		END,
		FILE_UPDATE,
		FILE_WILLDOWNLOAD,
		FILE_CONFLICT_RESOLVED,
		FILE_ADD,
		FILE_REMOVED
	}

	public enum IOEvent
	{
		LOAD_SUCCESS
	}

	/// <summary>
	/// The states named in iCloudManager's comment; DISABLED first, so the default value is a
	/// cloud that is off.
	/// </summary>
	public enum CloudState
	{
		DISABLED,
		NO_NETWORK
	}

	public enum ConflictResolve
	{
		TAKE_ICLOUD
	}

	/// <summary>
	/// Passed to the conflict callback; the callers name no value of it.
	/// </summary>
	public enum ConflictAction
	{
	}

	public delegate ConflictResolve ResolveConflictCB(string i_Filename, string i_LocalFilename, string i_CloudFilename, ConflictAction i_ConflictAction);
	public delegate void CloudSyncState(SyncEvent i_Event, string i_Info);
	public delegate void CloudStateChangedCB(CloudState i_NewState);
	public delegate void CloudFileIOCB(IOEvent i_Event, string i_Filename, string i_Info);
}
