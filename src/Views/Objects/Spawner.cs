/*
 * Base for scene spawners. Each one registers in a shared static list on Start and leaves it on
 * destroy. StartSpawn walks that list, calling each OnStart one frame apart.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using System.Collections.Generic;

public abstract class Spawner : View {
	public Room room;

	bool _registered;
	static List<Spawner> _all = new List<Spawner>();
	public static IEnumerator StartSpawn() {
		for(int i = 0; i < _all.Count; i++) {
			_all[i].OnStart();
			yield return null;
		}
	}

	protected override void Start() {
		base.Start();
		_all.Add(this);
		_registered = true;
	}

	protected abstract void OnStart();

	protected override void PreDestroy() {
		base.PreDestroy();
		// Only spawners that reached Start were added, so only they are removed.
		if(_registered) {
			_all.Remove(this);
		}
	}	
}
