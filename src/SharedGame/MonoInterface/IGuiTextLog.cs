/// <summary>
/// A GUI panel set up from a single TextLog.
/// </summary>
public interface IGuiTextLog : IGuiBase
{
	void Setup (TextLog log);
}
