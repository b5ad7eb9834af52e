using UnityEngine;
using System.Collections.Generic;

public class ModuleFactors : MonoBehaviour, IModuleFactors
{
	// ---------------------------------------------------
	// PROPERTIES
	// ---------------------------------------------------
	
	private Dictionary<ModuleFactor, float> _factors = new Dictionary<ModuleFactor, float>();
	public Dictionary<ModuleFactor, float> factors { get { return _factors; } }
	public bool hasFactors { get { return factors.Count > 0; } }

	public bool hasVariablePrj { get; private set; }

	private float _dmgPrjFactor = 0;
	private bool _crafted = false;

	private Dictionary<DamageType, float> _damageBuffs = new Dictionary<DamageType, float>();
	public Dictionary<DamageType, float> damageBuffs { get { return _damageBuffs; } }

	private Dictionary<DamageType, float> _resistBuffs = new Dictionary<DamageType, float>();
	public Dictionary<DamageType, float> resistBuffs { get { return _resistBuffs; } }

	public bool hasResistBuffs { get { return resistBuffs.Count > 0; } }
	public bool hasDamageBuffs { get { return damageBuffs.Count > 0; } }

	GameObject IModuleFactors.gameObject { get { return base.gameObject; } }

	// ---------------------------------------------------
	// Buff Generation
	// ---------------------------------------------------

	public Dictionary<DamageType, float> DamageBuffs(Dictionary<DamageType, float> buffTypes, float probability, int max = 1)
	{
		return Buffs(buffTypes, _damageBuffs, probability, max);
	}

	public Dictionary<DamageType, float> ResistBuffs(Dictionary<DamageType, float> buffTypes, float probability, int max = 1)
	{
		return Buffs(buffTypes, _resistBuffs, probability, max);
	}

	// Buff our damage and resistance
	private Dictionary<DamageType, float> Buffs(Dictionary<DamageType, float> inputBuffs, Dictionary<DamageType, float> storageBuffs, float probability, int max = 1)
	{
		// 1) Sync types; remove existing entries that the current input doesn't have. This is
		// needed because sometimes pooled modules end up with buffs that they shouldn't have,
		// ie. Health being Corrosive
		if (storageBuffs != null && storageBuffs.Count > 0)
		{
			if (inputBuffs != null && inputBuffs.Count > 0)
			{
				var dTypesToRemove = new List<DamageType>();

				foreach (var f in storageBuffs)
				{
					if (!inputBuffs.ContainsKey(f.Key))
					{
						dTypesToRemove.Add(f.Key);
					}
				}

				foreach (var t in dTypesToRemove)
				{
					storageBuffs.Remove(t);
				}
			}
			else
			{
				storageBuffs.Clear();
			}
		}

		// 2) Determine whether to regenerate our damage buff table or not
		if (inputBuffs != null && inputBuffs.Count > 0 && (storageBuffs == null || storageBuffs.Count == 0))
		{
			if (storageBuffs == null)
			{
				storageBuffs = new Dictionary<DamageType, float>();
			}

			float total = 0f;

			// Copy our dupe table
			var dupeBuffs = new Dictionary<DamageType, float>();
			foreach (var b in inputBuffs)
			{
				dupeBuffs.Add(b.Key, b.Value);
			}

			// 3) Determine a number of damage types and corresponding bonus/malus factors to apply
			// that the current instance will have.
			for (int i = 0; i < max; i++)
			{
				if (Random.Range(0f, 1f) <= probability)
				{
					if (total <= 0f)
					{
						foreach (var pair in dupeBuffs)
						{
							total += pair.Value;
						}
					}

					var p = Random.Range(0f, total);

					float subTotal = 0f;
					var dType = DamageType.NONE;
					foreach (var pair in dupeBuffs)
					{
						subTotal += pair.Value;
						if (subTotal >= p)
						{
							dType = pair.Key;
							storageBuffs.Add(pair.Key, Random.Range(-0.5f, 0.5f));
							break;
						}
					}

					dupeBuffs.Remove(dType);
				}
			}
		}

		return storageBuffs;
	}

	// ---------------------------------------------------
	// Factor Generation
	// ---------------------------------------------------

	public Dictionary<ModuleFactor, float> ApplyFactors(IModule_Model model)
	{
		var weaponModel = model as IModuleWeapon_Model;
		hasVariablePrj = (weaponModel != null) ? weaponModel.hasVariablePrj : false;

		var modeFactors = model.factors;

		// Synchronise our module and 
		if (hasFactors)
		{
			if (modeFactors != null && modeFactors.Count > 0)
			{
				var factorsToRemove = new List<ModuleFactor>();

				foreach (var f in _factors)
				{
					// Check if model has range
					if (modeFactors.ContainsKey(f.Key))
					{
						if (modeFactors[f.Key].range != 0)
						{
							continue;
						}
					}

					factorsToRemove.Add(f.Key);
				}

				foreach (var f in factorsToRemove)
				{
					_factors.Remove(f);
				}

				// Restore our dmg/prj factor for crafted modules!
				if (_crafted && _factors.ContainsKey(ModuleFactor.DAMAGE) && !hasVariablePrj)
				{
					_factors[ModuleFactor.DAMAGE] = _dmgPrjFactor;
				}
			}
			else
			{
				_factors.Clear();
			}
		}
		
		// No factors?
		if (modeFactors != null && modeFactors.Count > 0 && !hasFactors)
		{
			// Generate random factors within allowable means
			foreach (var f in modeFactors)
			{
				if (f.Value.range != 0)
				{
					_factors.Add(f.Key, Random.Range(-0.5f, 0.5f));
				}
			}
		}

		return _factors;
	}

	// ---------------------------------------------------
	// Factor Crafting
	// ---------------------------------------------------

	public void Craft(List<IModuleFactors> inputFactors)
	{
		// For now, allow arbitrary factor entries
		var dupeFactors = new Dictionary<ModuleFactor, List<float>>(new ModuleFactorComparer());
		_crafted = true;
		_dmgPrjFactor = 0;
		int dmgCount = 0;

		foreach (var _inputFactors in inputFactors)
		{
			// Store both dmg and prj values if required
			float dmg;
			if (_inputFactors.factors.TryGetValue(ModuleFactor.DAMAGE, out dmg))
			{
				if (_inputFactors.hasVariablePrj)
				{
					_dmgPrjFactor += (dmg + _inputFactors.factors[ModuleFactor.PROJECTILES]) / 2f;
				}
				else
				{
					_dmgPrjFactor += dmg;
				}
				dmgCount++;
			}

			foreach (var f in _inputFactors.factors)
			{
				// Add dupe if required
				if (!dupeFactors.ContainsKey(f.Key))
				{
					dupeFactors.Add(f.Key, new List<float>());
				}

				// Add factors for dupe totals
				dupeFactors[f.Key].Add(f.Value);
			}
		}

		if (dmgCount > 0)
		{
			_dmgPrjFactor /= (float)dmgCount;
		}

		// Clear our factors to write into
		_factors.Clear();

		// Go through our dupe factors, adding up entries and finding the average
		foreach (var f in dupeFactors)
		{
			float total = 0;

			foreach (var amt in f.Value)
			{
				total += amt;
			}

			total /= f.Value.Count;

			factors.Add(f.Key, total);
		} 
	}

	// ---------------------------------------------------
	// Factor Clone
	// ---------------------------------------------------

	public void Clone(SavedModule savedModule)
	{
		_factors.Clear();
		foreach (var f in savedModule.factors)
		{
			factors.Add(f.Key, f.Value.factor);
		}
	}
}
