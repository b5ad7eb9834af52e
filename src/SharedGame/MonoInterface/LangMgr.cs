/*
 * Looks up localised texts by table and key, falling back from the current language to English and
 * then to the composite key itself. The tables load lazily on first access, and Add merges more
 * keys into them later. GetString formats a text with its fields, first resolving any field shaped
 * like a composite key by a nested lookup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using strange.extensions.signal.impl;

// The localised texts: tables (objects) of keys, each with its text per language, read from Resources/Data/Lang.
// A text is a format string; a field that is itself a composite key "{obj.key}" is replaced by its text first.
public class LangMgr : ILangMgr
{
    private const string RESOURCES_PATH = "Data/Lang";

    private readonly Signal<ILangMgr> _onChangeLanguage = new Signal<ILangMgr>();
    private Dictionary<string, Dictionary<string, Dictionary<Language, string>>> _tables;
    private Language _language = Language.EN;

    public Signal<ILangMgr> onChangeLanguage { get { return _onChangeLanguage; } }
    public Language language { get { return _language; } }

    private Dictionary<string, Dictionary<string, Dictionary<Language, string>>> tables
    {
        get
        {
            if (_tables == null)
            {
                // A null result becomes an empty set of tables, so later lookups fall back instead
                // of throwing.
                _tables = JsonConvert.DeserializeTextAsset<Dictionary<string, Dictionary<string, Dictionary<Language, string>>>>(RESOURCES_PATH)
                    ?? new Dictionary<string, Dictionary<string, Dictionary<Language, string>>>();
            }
            return _tables;
        }
    }

    public void ChangeLanguage(Language lang)
    {
        // NONE is stored as EN, so every lookup has a concrete language.
        _language = lang == Language.NONE ? Language.EN : lang;
        onChangeLanguage.Dispatch(this);
    }

    public string GetString(string obj, string key, string[] fields = null)
    {
        Dictionary<string, Dictionary<Language, string>> table;
        Dictionary<Language, string> texts;
        string text;
        // A null table gives an empty string, and a blank key gives the table name itself.
        if (obj == null || string.IsNullOrWhiteSpace(key)) return obj ?? string.Empty;
        if (!tables.TryGetValue(obj, out table) || !table.TryGetValue(key, out texts)
            || !(texts.TryGetValue(_language, out text) || texts.TryGetValue(Language.EN, out text)))
        {
            return LangText.ToCompKey(obj, key);
        }
        if (fields == null || fields.Length == 0) return text;

        object[] args = new object[fields.Length];
        for (int i = 0; i < fields.Length; i++)
        {
            string f = fields[i];
            // Only a field such as "{hud.ammo}" (braced, containing a dot, longer than two
            // characters) is looked up in turn. Fields like "[Fire]" or "12" pass through as
            // given.
            args[i] = f != null && f.Length > 2 && f[0] == '{' && f[f.Length - 1] == '}' && f.Contains('.') ? GetString(f) : f;
        }
        try
        {
            return string.Format(text, args);
        }
        catch (FormatException)
        {
            // When the text's placeholders ask for more fields than were given, the raw text is
            // returned without formatting.
            return text;
        }
    }

    public string GetString(string compKey, string[] fields = null)
    {
        // A null key or a key without a dot is returned unchanged, as plain text.
        if (compKey == null || !compKey.Contains('.')) return compKey;
        string obj, key;
        LangText.FromCompKey(compKey, out obj, out key);
        return GetString(obj, key, fields);
    }

    public ReadOnlyCollection<string> GetKeys(string obj)
    {
        Dictionary<string, Dictionary<Language, string>> table;
        // The keys are copied, so the returned list stays the same when Add later extends the
        // table. An unknown table gives an empty list.
        return new List<string>(tables.TryGetValue(obj, out table) ? table.Keys : new string[0]).AsReadOnly();
    }

    public void Add(string obj, Dictionary<string, Dictionary<Language, string>> values)
    {
        Dictionary<string, Dictionary<Language, string>> table;
        if (!tables.TryGetValue(obj, out table))
        {
            table = new Dictionary<string, Dictionary<Language, string>>();
            tables.Add(obj, table);
        }
        foreach (KeyValuePair<string, Dictionary<Language, string>> kvp in values)
        {
            // Added values overwrite existing keys, and a missing table is created first.
            table[kvp.Key] = kvp.Value;
        }
    }
}
