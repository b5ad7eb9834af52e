/// <summary>
/// Lets callers trigger initialisation explicitly through a single ForceInit call.
/// </summary>
public interface IForceInit
{
	void ForceInit();
}
