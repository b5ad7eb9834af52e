/*
 * Holds one injected float setting per WorldFactor and fills them from a JSON table keyed by mode
 * name, then difficulty. Init must run first, creating a writer for each enum value and loading
 * the table. SetDifficulty applies the NONE defaults for a difficulty, then the campaign's own
 * entries, while SetFactor adjusts a single factor.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using Newtonsoft.Json;
using System.Collections.Generic;

public class WorldFactorMgr : IWorldFactorMgr {

	[Inject]
	public IInjectionBinder injectionBinder { get; set; }

	/// <summary>
	/// Mode name, then difficulty, then factor value.
	/// </summary>
	private Dictionary<string, Dictionary<int, Dictionary<WorldFactor, float>>> _data;
	private Dictionary<WorldFactor, ISettingWriter<float>> _globals = new Dictionary<WorldFactor, ISettingWriter<float>>();
	 
	public void SetFactor(WorldFactor type, float factor, bool add = true) {
		if(add) {
			// Adds or multiplies: with val 1.0 and factor 0.5, add gives 1.5 and multiply gives
			// 0.5.
			_globals[type].val += factor;
		} else {
			_globals[type].val *= factor;
		}
	}

	public void SetDifficulty(int d, string cmp) {
		Dictionary<WorldFactor, float> defaults = null;
		// The table needs a NONE entry, since this indexer throws when the key is absent.
		if(_data[GameMode.NONE.ToString()].TryGetValue(d, out defaults)) {
			foreach(KeyValuePair<WorldFactor, float> def in defaults) {
				_globals[def.Key].val = def.Value;
			}
		}
		Dictionary<int, Dictionary<WorldFactor, float>> gameTypes = null;
		Dictionary<WorldFactor, float> data = null;
		// Applied after the defaults so campaign values override them; a missing campaign or
		// difficulty leaves the defaults in place.
		if(_data.TryGetValue(cmp, out gameTypes) && gameTypes.TryGetValue(d, out data)) {
			foreach(KeyValuePair<WorldFactor, float> kvp in data) {
				_globals[kvp.Key].val = kvp.Value;
			}
		}
	}

	[PostConstruct]
	public void Init() {
		foreach(WorldFactor wf in System.Enum.GetValues(typeof(WorldFactor))) {
			// Each writer is fetched from the binder by its enum value as the binding name.
			_globals.Add(wf, injectionBinder.GetInstance<ISettingWriter<float>>(wf));
		}
		_data = JsonConvert.DeserializeFile<Dictionary<string, Dictionary<int, Dictionary<WorldFactor, float>>>>(Resources.Load<TextAsset>("Data/WorldFactors"));
	}
}
