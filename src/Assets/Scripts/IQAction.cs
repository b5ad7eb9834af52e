/// <summary>
/// Queued action contract: start, update, end, pause and resume, its parent queue, status flags,
/// lanes, lifetime and Clone.
/// </summary>
public interface IQAction {
	void Update (float dT);
	void OnStart ();
	void OnEnd ();
	void Pause ();
	void Resume ();
	void SetQueue (IActionQ parent);
	bool isFinished { get ; }
	bool isBlocking { get ; }
	bool isPaused { get ; }
	int lanes { get ; }
	float lifetime { get ; }
	IQAction Clone ();
}
