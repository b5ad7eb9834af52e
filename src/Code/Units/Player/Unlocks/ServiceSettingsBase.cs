/// <summary>
/// Keeps the JSON default and names the Settings/ subfolder for settings data.
/// </summary>
public class ServiceSettingsBaseExt : ServiceBaseExt{
	protected const string FOLDER = "Settings/";
}
