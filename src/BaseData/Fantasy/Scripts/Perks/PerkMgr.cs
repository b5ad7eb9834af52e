/*
 * Loads perk prefabs from Resources and caches them in two lazily built sets, regular perks and
 * mini perks, split by each prefab's mini flag. The prefabs come from the inherited prefabs table.
 * For each player it counts how many times each perk id has been applied: OnApplyPerk increments
 * the count and CurrentCopies reads it. CanApplyPerk combines those counts with visibility,
 * maxCopies and the unlock manager to decide whether a perk may still be offered. The random
 * pickers draw candidates without reusing an index and filter them through CanApplyPerk. Spawn
 * instantiates a fresh copy of a cached prefab by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.injector.api;

public class PerkMgr : ManagerBase, IUnlockablesMgr, IPerkMgr
{
	[Inject]
	public IInjectionBinder injectionBinder { get; set; }

	private IUnlockMgr _unlockMgr;
	/// <summary>
	/// Resolved from the injection binder on first use, not injected directly.
	/// </summary>
	private IUnlockMgr unlockMgr
	{
		get
		{
			if(_unlockMgr == null)
			{
				_unlockMgr = injectionBinder.GetInstance<IUnlockMgr>(); 
			}
			return _unlockMgr;
		}
	}
	
	/// <summary>
	/// Keyed by player, then perk id. Nothing in this class removes entries, so counts accumulate
	/// for the manager's lifetime.
	/// </summary>
	private Dictionary<IPlayer_Mediator, Dictionary<string, int>> _appliedPerks = new Dictionary<IPlayer_Mediator, Dictionary<string, int>>();
	
    protected override string SUB_PATH
    {
        get
        {
            return "Perks";
        }
    }

    protected override string ACTORS_PATH
    {
        get
        {
        	return string.Empty;
        }
    }
    
	protected override UnlockCat _unlockCategory
	{
		get
		{
			return UnlockCat.PERK;
		}
	}

    private List<Perk> _perkList;
    /// <summary>
    /// The random pickers index into this snapshot, whose order follows the dictionary's
    /// enumeration.
    /// </summary>
    private List<Perk> perkList
    {
        get
        {
            if(_perkList == null)
            {
                _perkList = new List<Perk>();
                foreach(KeyValuePair<string, Perk> kvp in perks)
                {
                    _perkList.Add(kvp.Value);
                }
            }
            return _perkList;
        }
    }
    
    private Dictionary<string, Perk> _perks;
    /// <summary>
    /// Each cache runs its own Resources.Load pass over all prefabs and keeps only the matching
    /// kind.
    /// </summary>
    private Dictionary<string, Perk> perks
    {
        get
        {
            if(_perks == null)
            {
                _perks = new Dictionary<string, Perk>();
                foreach(KeyValuePair<string, ActorMeta> kvp in prefabs)
                {
                	Perk p = Resources.Load<Perk>(kvp.Value.path);
                	if(!p.mini)
                	{
						_perks.Add(kvp.Key, p);
                	}
                }
            }
            return _perks;
        }
    }



    private List<Perk> _miniList;
    private List<Perk> miniList
    {
        get
        {
            if(_miniList == null)
            {
                _miniList = new List<Perk>();
                foreach(KeyValuePair<string, Perk> kvp in minis)
                {
                    _miniList.Add(kvp.Value);
                }
            }
            return _miniList;
        }
    }
    
    private Dictionary<string, Perk> _minis;
    private Dictionary<string, Perk> minis
    {
        get
        {
            if(_minis == null)
            {
                _minis = new Dictionary<string, Perk>();
                foreach(KeyValuePair<string, ActorMeta> kvp in prefabs)
                {
                	Perk p = Resources.Load<Perk>(kvp.Value.path);
                	if(p.mini)
                	{
						_minis.Add(kvp.Key, p);
                	}
                }
            }
            return _minis;
        }
    }
	
	/// <summary>
	/// Regular perks are checked before minis; an unknown id throws IndexOutOfRangeException.
	/// </summary>
	public GameObject Spawn(string perkID)
	{
		if(perks.ContainsKey(perkID))
		{
			return UnityEngine.Object.Instantiate(perks[perkID].gameObject);
		}
		if(minis.ContainsKey(perkID))
		{
			return UnityEngine.Object.Instantiate(minis[perkID].gameObject);
		}
		throw new IndexOutOfRangeException("Perk " + perkID + " not found");
	}


	/// <summary>
	/// The first application stores 1 and later ones add 1, so three calls for the same perk give
	/// 3.
	/// </summary>
	public void OnApplyPerk(string perkID, IPlayer_Mediator player)
	{
		
		if(!_appliedPerks.ContainsKey(player))
		{
			 _appliedPerks.Add(player, new Dictionary<string, int>());
		}
		
		Dictionary<string, int> dof = _appliedPerks[player];
		
		if(!dof.ContainsKey(perkID))
		{
			dof.Add(perkID, 1);
			return;
		}
		dof[perkID] = dof[perkID] + 1;
	}

	/// <summary>
	/// Returns visible regular perks first, then visible minis; hidden ones are left out.
	/// </summary>
	public List<IPerk> GetPerks()
	{
		List<IPerk> ret = new List<IPerk>();
		foreach(Perk p in perkList)
		{
			if(p.visible)
			{
				ret.Add(p);
			}
		}
		foreach(Perk p in miniList)
		{
			if(p.visible)
			{
				ret.Add(p);
			}
		}
		return ret;
	}

	/// <summary>
	/// Fills up to count slots. Each slot draws unused indices of perkList until it finds a perk
	/// that is applicable and not yet chosen. chkList is shared across slots, so an index rejected
	/// earlier is never retried, and a slot that runs out of indices adds nothing. g turns true
	/// once a basic perk is chosen. While g is still false, the last slot skips non-basic
	/// candidates. Example: with count 3 and two non-basic picks, slot three keeps drawing until it
	/// finds an applicable basic perk or exhausts the list.
	/// </summary>
	public List<IPerk> GetRndPerks(int count, int level, IPlayer_Mediator player)
	{
		List<IPerk> ret = new List<IPerk>();
		List<int> chkList = new List<int>();
		bool g = false;
		for(int i = 0; i < count; i++)
		{
			while(chkList.Count < perkList.Count)
			{
				int rnd = UnityEngine.Random.Range(0, perkList.Count);
				while(chkList.Contains(rnd))
				{
					rnd = UnityEngine.Random.Range(0, perkList.Count);
				}
				chkList.Add(rnd);
				IPerk p = perkList[rnd];
				if(!ret.Contains(p) && CanApplyPerk(p.perkID, player))
				{
					if(p.basic)
					{
						g = true;
					}
					if(!g && i == count - 1)
					{
						continue;
					}
					ret.Add(p);
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Tries minis in random order without repeats and returns the first applicable one, or null if
	/// none qualifies or there are no minis.
	/// </summary>
	public IPerk GetRndMiniPerk(IPlayer_Mediator player)
	{
		List<int> chkList = new List<int>();
		while(chkList.Count < miniList.Count)
		{
			int rnd = UnityEngine.Random.Range(0, miniList.Count);
			while(chkList.Contains(rnd))
			{
				rnd = UnityEngine.Random.Range(0, miniList.Count);
			}
			chkList.Add(rnd);
			IPerk p = miniList[rnd];
			if(CanApplyPerk(p.perkID, player))
			{
				return p;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns false for unknown ids as well as for regular perks.
	/// </summary>
	public bool IsPerkMini(string perkID)
	{
		Perk p = null;
		if(perks.TryGetValue(perkID, out p) || minis.TryGetValue(perkID, out p))
		{
			return p.mini;
		}
		return false;
	}

	public bool IsPerkVisible(string perkID)
	{
		Perk p = null;
		if(perks.TryGetValue(perkID, out p) || minis.TryGetValue(perkID, out p))
		{
			return p.visible;
		}
		return false;
	}
	
	public int CurrentCopies(string perkID, IPlayer_Mediator player)
	{
		Dictionary<string, int> dof = null;
		if(_appliedPerks.TryGetValue(player, out dof) &&
		   dof.ContainsKey(perkID))
		{
			return dof[perkID];
		}
		return 0;
	}

	/// <summary>
	/// The rules in order: an unknown or hidden perk is refused, a capped perk is refused once its
	/// count reaches maxCopies, and otherwise the unlock state decides. For example, maxCopies 2
	/// with a count of 2 returns false.
	/// </summary>
	private bool CanApplyPerk(string perkID, IPlayer_Mediator player)
	{
		Perk p = null;
		if(perks.TryGetValue(perkID, out p) || minis.TryGetValue(perkID, out p))
		{
			if(!p.visible)
			{
				return false;
			}
			if(p.maxCopies > 0 && 
			   _appliedPerks.ContainsKey(player) &&
			   _appliedPerks[player].ContainsKey(perkID) &&
			   _appliedPerks[player][perkID] >= p.maxCopies)
			{
				return false;
			}
			return IsUnlocked(perkID);
		}
		return false;
	}


	public bool IsUnlocked(string perkID)
	{
		// Looks up the prefab's guid and asks the unlock manager under the PERK category.
		return unlockMgr.IsUnlocked(UnlockCat.PERK, prefabs[perkID].guid);
	}

	public bool IsUnlocked(IPerk p)
	{
		return IsUnlocked(p.perkID);
	}

	public void Unlock(string perkID)
	{
		
	}
}
