/// <summary>
/// Switches storage to BSON .sav files and names the Save/ subfolder.
/// </summary>
public class ServiceSaveBaseExt : ServiceBaseExt{
	protected override bool bson{ get{ return true; } }
	protected const string FOLDER = "Save/";
}
