/// <summary>
/// Set and get contract for UnlockData.
/// </summary>
public interface IUnlockDataService {
	void SetUnlocks (UnlockData data);
	UnlockData GetUnlocks ();
}
