using System.Collections.Generic;

// Control prompts in texts: a field "[Action]" is a tag that stands for the button bound to the Rewired action.
public class CtrlTextMgr : ICtrlTextMgr
{
    private const string ACTIONS_OBJ = "input_actions";

    public int[] GetTextControlFields(string[] fields)
    {
        List<int> ret = new List<int>();
        if (fields != null)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                if (IsTag(fields[i])) ret.Add(i);
            }
        }
        return ret.ToArray();
    }

    // The button's own name is what is shown for it (there are no icon sprites).
    public string GetTextString(string aName, string ctrl)
    {
        return aName;
    }

    public bool IsTag(string s)
    {
        return s != null && s.Length > 2 && s[0] == '[' && s[s.Length - 1] == ']';
    }

    public string TagToAction(string tag)
    {
        return IsTag(tag) ? tag.Substring(1, tag.Length - 2) : tag;
    }

    public string ActionToTag(string action)
    {
        return "[" + action + "]";
    }

    public LangKeyData ActionToLang(string action)
    {
        return new LangKeyData(ACTIONS_OBJ, action);
    }
}
