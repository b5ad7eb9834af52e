/// <summary>
/// Single-method contract for anything that spawns on request.
/// </summary>
public interface ISpawner {
	void Spawn ();
}
