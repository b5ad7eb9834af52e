/// <summary>
/// Time source contract: delta, fixed delta and time in two forms each, timescale, frame, and Pause
/// returning bool.
/// </summary>
public interface ITime {
	float deltaTime { get; }
	float uDeltaTime { get; }
	float fixedDeltaTime { get; }
	float uFixedDeltaTime { get; }
	float time { get; }
	float uTime { get; }
	float timescale { get; }
	bool isPaused { get; }
	int frame { get; }
	bool Pause (bool pause = true);
}
