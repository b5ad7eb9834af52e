/// <summary>
/// Keeps the JSON default and names the Control/ subfolder for control data.
/// </summary>
public class ServiceCtrlBaseExt : ServiceBaseExt{
	protected const string FOLDER = "Control/";
}
