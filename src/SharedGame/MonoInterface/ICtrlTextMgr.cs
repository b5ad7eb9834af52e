/*
 * Converts between tags, action names and language keys for on-screen control text.
 */
using UnityEngine;

public interface ICtrlTextMgr 
{
	int[] GetTextControlFields(string[] fields);
    string GetTextString (string aName, string ctrl);
	bool IsTag (string s);
	string TagToAction (string tag);
	string ActionToTag (string action);
	LangKeyData ActionToLang (string action);

}
