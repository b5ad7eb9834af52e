/// <summary>
/// Stores XML strings by key, with a Save call.
/// </summary>
public interface IRebindingDataService {
	void Save ();
	void SetData (string key, string xml);
	string GetData (string key);
}
