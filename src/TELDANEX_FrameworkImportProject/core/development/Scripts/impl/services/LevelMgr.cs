/*
 * Abstract base for level managers. Subclasses supply the level sequence and difficulty. This
 * class caches the active scene's name and build index, and it keeps per-player spawn data in a
 * static dictionary shared by all instances, so that data outlives any one manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public abstract class LevelMgr : ILevelMgr
{
	protected static Dictionary<PlayerID, PlayerSpawnData> _playerData;

	public abstract string introLevel { get; }

	public abstract string firstLevel { get; }

	public abstract string nextLevel { get; }

	public abstract int nextLevelNum { get; }

	public abstract bool endLevel { get; }

	public abstract GameMode mode { get; }

	public abstract int difficulty { get; protected set; }

	public abstract int defaultDifficulty { get; }
	
	public abstract int maxDifficulty { get; }

	public abstract int missions { get; }

	public abstract string GetLevel(int l);
	
	private string _loadedLevelName;
	/// <summary>
	/// Caches the first name read; later scene loads are not reflected through this property.
	/// </summary>
	protected string loadedLevelName
	{
		get
		{
			if(_loadedLevelName == null)
			{
				_loadedLevelName = SceneManager.GetActiveScene().name;
			}
			return _loadedLevelName;
		}
	}

	private int _loadedLevel = -1;
	/// <summary>
	/// -1 means the value has not been read yet, so the build index is fetched once and then
	/// reused.
	/// </summary>
	protected int loadedLevel
	{
		get
		{
			if(_loadedLevel == -1)
			{
				_loadedLevel = SceneManager.GetActiveScene().buildIndex;
			}
			return _loadedLevel;
		}
	}

	public virtual int currentLevel
	{
		get{return -1;}
	}
	
	/// <summary>
	/// Logs and returns null when nothing has been stored or the player has no entry.
	/// </summary>
	public PlayerSpawnData GetPlayerSpawnData(PlayerID pid = PlayerID.ONE)
	{
		PlayerSpawnData psd;
		if (_playerData != null && _playerData.TryGetValue(pid, out psd))
		{
			return psd;
		}
		Debug.Log("No stored player spawn data found for " + pid);
		return null;
	}

	/// <summary>
	/// Merges into the shared store: the given players are added or overwritten, and other players
	/// keep their data.
	/// </summary>
	public void SetPlayerSpawnData(Dictionary<PlayerID, PlayerSpawnData> playerData)
	{
		if (_playerData == null)
		{
			_playerData = new Dictionary<PlayerID, PlayerSpawnData>();
		}

		foreach(KeyValuePair<PlayerID, PlayerSpawnData> kvp in playerData)
		{
			if(_playerData.ContainsKey(kvp.Key))
			{
				_playerData[kvp.Key] = kvp.Value;
			}
			else
			{
				_playerData.Add(kvp.Key, kvp.Value);
			}
		}
	}
	
	/// <summary>
	/// Marks a stored player's spawn data as saved. A missing store or entry only logs a warning.
	/// </summary>
	public void SetPlayerSaved(PlayerID pid = PlayerID.ONE)
	{
		if (_playerData != null)
		{
			PlayerSpawnData psd;
			if (_playerData.TryGetValue(pid, out psd))
			{
				psd.mode = SaveMode.SAVE;
				_playerData[pid] = psd;
			}
			else
			{
				Debug.LogWarning("No PlayerSpawnData set for " + pid + "!");
			}
		}
		else
		{
			Debug.LogWarning("No PlayerSpawnData set!");
		}
	}

	public virtual int PerksEarned(int levelNanites, int totalNanites)
	{
		return 0;
	}

	public virtual void PerkBounds(int totalNanites, out int prevBound, out int nextBound)
	{
		prevBound = nextBound = 0;
	}

	/// <summary>
	/// Leaves the shared store empty but non-null.
	/// </summary>
	public virtual void Clear()
	{
		if (_playerData == null)
		{
			_playerData = new Dictionary<PlayerID, PlayerSpawnData>();
		}
		else
		{
			_playerData.Clear();
		}
	}
}
