/*
 * Holds an editor-authored list of named sound pools. After each deserialization the list is
 * turned into name-keyed lookups of instance limits and of the pools to precache.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LocalSoundPoolConfig:ScriptableObject, ISerializationCallbackReceiver
{
	[Serializable]
	private struct SoundPoolData
	{
		public string name;
		public int maxInstances;
		public bool precache;
	}
	
	[SerializeField]
	private SoundPoolData[] _spd;
	
	[SerializeField]
	private int _defaultMax;
	private int defaultMax
	{
		get
		{
			return _defaultMax;
		}
	}
	
	private Dictionary<string,int> _maxInstances = new Dictionary<string, int>();
	
	[NonSerialized]
	public Dictionary<string,int> precache = new Dictionary<string, int>();
	
	#region ISerializationCallbackReceiver implementation
	
	public void OnBeforeSerialize ()
	{
	}
	
	/// <summary>
	/// Both dictionaries are cleared and rebuilt from the serialized array. A repeated name makes
	/// Dictionary.Add throw. Precached entries store the pool's maxInstances as their value.
	/// </summary>
	public void OnAfterDeserialize ()
	{
		_maxInstances.Clear();
		precache.Clear();
		for(int i=0;i<_spd.Length;i++)
		{
			_maxInstances.Add(_spd[i].name,_spd[i].maxInstances);
			if(_spd[i].precache)
			{
				precache.Add(_spd[i].name,_spd[i].maxInstances);
			}
		}
	}
	
	#endregion
}
