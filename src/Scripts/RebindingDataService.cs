/*
 * Stores binding data as XML strings keyed by name. The map is read from FOLDER/FILE on first
 * access and written back only when Save is called.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using UnityEngine;
using strange.extensions.injector.api;

public class RebindingDataServiceExt : ServiceCtrlBaseExt, IRebindingDataService {
	public RebindingDataServiceExt() {
        
    }
    const string FILE = "bindings";

    private Dictionary<string, string> _data;
    
    //Lazy-loads data
    Dictionary<string, string> data {
        get {
            if (_data == null) {
                Load();
            }
            return _data;
        }
    }

    //Get/Set
    public string GetData(string key) {
        string ret = string.Empty;
        // For a missing key, TryGetValue overwrites ret with null, so callers get null rather than
        // an empty string.
        data.TryGetValue(key, out ret);
        return ret;
    }
    /// <summary>
    /// Changes stay in memory until Save writes the whole map.
    /// </summary>
    public void SetData(string key, string xml) {
        if (data.ContainsKey(key)) { data[key] = xml; }
        else { data.Add(key, xml); }
    }

    //Save
    public void Save() {
        WriteData(data, FOLDER, FILE); 
    }

    //Load
    private void Load() {
        _data = ReadData<Dictionary<string, string>>(FOLDER, FILE);
    }
}
