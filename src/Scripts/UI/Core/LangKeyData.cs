// A localised text reference: table object, key and format fields; ToString gives the composite key "{obj.key}".
[System.Serializable]
public class LangKeyData
{
    public string obj;
    public string key;
    public string[] fields;

    public LangKeyData(string obj, string key, params string[] fields)
    {
        this.obj = obj;
        this.key = key;
        this.fields = fields;
    }

    // From a composite key "{obj.key}"; a plain word is taken as a key of no table.
    public LangKeyData(string compKey)
    {
        if (compKey.Contains('.')) LangText.FromCompKey(compKey, out obj, out key);
        else
        {
            obj = string.Empty;
            key = compKey.Trim('{', '}');
        }
    }

    public override string ToString()
    {
        return LangText.ToCompKey(obj, key);
    }
}
