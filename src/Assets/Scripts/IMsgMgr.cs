/// <summary>
/// Message hub contract: receivers register per player or globally; Narrowcast takes a target
/// PlayerID, Broadcast takes none, and fields defaults to null.
/// </summary>
public interface IMsgMgr {
	void RegisterPlayer (IMsgReceiver rec, PlayerID pid);
	void RegisterGlobal (IMsgReceiver rec);
	void Unregister (IMsgReceiver rec);
	void EnablePlayerMsgs (PlayerID pid, bool enabled = true);
    void Narrowcast (PlayerID target, string obj, string key, string[] fields = null);
	void Broadcast (string obj, string key, string[] fields = null);
}
