/// <summary>
/// A text element set by object and key, with optional fields and a format.
/// </summary>
public interface ILangText
{
    bool hasControlBindings {get;}
    void Set (string obj, string key, string[] fields = null, string format = "");
}
