/// <summary>
/// Save store contract: saves a player model or JSON, wipes, and exposes saved values.
/// </summary>
public interface ISaveDataService {
	void Save (IPlayer_Model plyr);
	void Save (string plyrJson);
	void Wipe ();
	IPlayer_Model player { get; }
	string playerJson { get; }
	int mission { get; }
	bool hasSave { get; }
	int difficulty { get; }
}
