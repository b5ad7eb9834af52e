/*
 * Serves localized strings by object and key, or by one composite key, with optional fields. Add
 * registers per-language values for an object, and onChangeLanguage carries the manager itself.
 */
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public interface ILangMgr 
{
    Signal<ILangMgr> onChangeLanguage {get;}
    Language language {get;}

    void ChangeLanguage (Language lang);
    string GetString (string obj, string key, string[] fields = null);
	string GetString (string compKey, string[] fields = null);
	ReadOnlyCollection<string> GetKeys (string obj);
    void Add (string obj, Dictionary<string,Dictionary<Language,string>> values);

}
