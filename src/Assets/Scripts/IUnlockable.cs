/// <summary>
/// Unlockable item: name, guid, tier, category, flags, and SetGuid returning bool.
/// </summary>
public interface IUnlockable {
	string name { get; }
	string guid { get; }
	int tier { get; }
	bool noLock { get; }
	UnlockCat unlockCat { get; }
	bool rex { get; }
	bool SetGuid ();
}
