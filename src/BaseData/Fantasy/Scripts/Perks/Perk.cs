/*
 * Holds the stat modifiers of one perk as serialized lists: module factors, world factors,
 * ammo-regeneration tweaks and health-regeneration values. Apply pushes all of them onto a chassis
 * mediator. The perk's id and localized text keys are derived lazily from the GameObject name,
 * with "(Clone)" stripped, so an instantiated copy reports the same id as its prefab. Subclasses
 * can add behaviour after the stock modifiers through PostApply. They can also override the
 * projectile hooks, whose flags default to false and whose methods return the given list
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.mediation.impl;
using System;

public class Perk : View, IPerk
{
    [Inject]
	public IWorldFactorMgr _wfMgr { get; set; }

	public string kPerkName { get { return LangObjs.KEY_NAME; } }
	public string kPerkInfo { get { return LangObjs.KEY_SHORTINFO; } }
	
	[SerializeField]
	bool _visible = true;
	public bool visible { get { return _visible; } }
	[SerializeField]
	int _maxCopies;
	public int maxCopies { get { return _maxCopies; } }

	[SerializeField]
	bool _mini;
	public bool mini { get { return _mini; } }
	[SerializeField]
	bool _basic;
	public bool basic { get { return _basic; } }


	[Serializable]
	struct DamageFactorData
	{
		public DamageType type;
		public float val;
	}

    [Serializable]
	struct ModuleFactorData
	{
		public ModuleFactor type;
		public float val;
	}


	[Serializable]
	struct WorldFactorData
	{
		public WorldFactor type;
		public float val;
		public bool add;
	}

	/// <summary>
	/// An entry whose ammoType is ALL goes to ModAllAmmoRegen instead of the per-type call.
	/// </summary>
	[Serializable]
	struct AmmoRegenMod
	{
		public AmmoType ammoType;
		public float limitFracAdd;
		public float delayAdd;
		public float rateFactor;
	}


	[SerializeField]
	List<ModuleFactorData> moduleFactors = new List<ModuleFactorData>();
	[SerializeField]
	List<WorldFactorData> worldFactors = new List<WorldFactorData>();
	[SerializeField]
	List<AmmoRegenMod> ammoRegenMods = new List<AmmoRegenMod>();
	[SerializeField]
	float hpRegenLimitFracAdd = 0.0f;
	[SerializeField]
	float hpRegenDelayAdd = 0.0f;
	[SerializeField]
	float hpRegenRateFactor = 1.0f;

	
	private string _perkID;
	public string perkID
	{
		get
		{
			// Cached on first read; for example a GameObject named "Shield(Clone)" yields
			// "Shield".
			if (_perkID == null || _perkID == string.Empty)
			{
				_perkID = name.Replace("(Clone)", string.Empty);
			}
			return _perkID;
		}
	}

	public string kObjName { get { return perkID; } }


	private LangKeyData _perkName;
	public LangKeyData perkName
	{
		get
		{
			if (_perkName == null)
			{
				// Built once from perkID and the name key, so renaming the object later does not
				// change it.
				_perkName = new LangKeyData(kObjName, kPerkName);
			}
			return _perkName;
		}
	}
	
	private LangKeyData _perkInfo;
	public LangKeyData perkInfo
	{
		get
		{
			if (_perkInfo == null)
			{
				_perkInfo = new LangKeyData(kObjName, kPerkInfo);
			}
			return _perkInfo;
		}
	}

	/// <summary>
	/// Stays null until Apply runs, so subclass code that reads it must run after Apply.
	/// </summary>
	protected IChassis_Mediator chassis { get; private set; }

	public virtual bool modifyPrjFire
	{
		get
		{
			return false;
		}
	}
	public virtual bool modifyPrjHit
	{
		get
		{
			return false;
		}
	}
	public virtual List<Projectile_View> ModifyPrjFire(List<Projectile_View> prj, ProjectileData data, float dT)
	{
		return prj;
	}
	public virtual List<Projectile_View> ModifyPrjHit(List<Projectile_View> prj, ProjectileData data, float dT)
	{
		return prj;
	}

	GameObject IPerk.gameObject { get { return base.gameObject; } }

	/// <summary>
	/// Pushes every modifier list in a fixed order (module, world, ammo, health), then PostApply. A
	/// second call pushes everything onto the mediator again.
	/// </summary>
	public void Apply(IChassis_Mediator med)
	{
		chassis = med;
		foreach(ModuleFactorData mf in moduleFactors)
		{
			chassis.SetFactor(mf.type, mf.val, -1.0f);
		}
		foreach(WorldFactorData wf in worldFactors)
		{
			chassis.SetFactor(wf.type, wf.val, wf.add, -1.0f);
		}
		foreach(AmmoRegenMod m in ammoRegenMods)
		{
			if(m.ammoType == AmmoType.ALL)
			{
				chassis.ModAllAmmoRegen(m.delayAdd, m.rateFactor, m.limitFracAdd);
			}
			else
			{
				chassis.ModAmmoRegen(m.ammoType, m.delayAdd, m.rateFactor, m.limitFracAdd);
			}
		}
		chassis.ModHealthRegen(hpRegenDelayAdd, hpRegenRateFactor, hpRegenLimitFracAdd);

		// Runs last so overrides see chassis already set and the base modifiers already applied.
		PostApply(med);
	}

	protected virtual void PostApply(IChassis_Mediator med)
	{

	}
}
