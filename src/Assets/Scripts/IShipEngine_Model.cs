/*
 * Ship engine model contract: thrust and rotation limits, boost values, heat and cooling state
 * with heat and overheat signals, and Boost and Update steps taking dT.
 */
using strange.extensions.signal.impl;

public interface IShipEngine_Model : IActor_Model, IModuleEngine_Model, IModule_Model {
	float maxThrust { get; }
	float maxThrustFactor { get; }
	float maxRotRate { get; }
	float rotSlew { get; }
	bool boost { get; }
	float boostThrust { get; }
	float boostThrustFactor { get; }
	float boostDamage { get; }
	float boostDamageFactor { get; }
	/// <summary>
	/// isBoosting and paused are the only settable members.
	/// </summary>
	bool isBoosting { get; set; }
	float cooling { get; }
	float coolTime { get; }
	float coolFactor { get; }
	float maxHeat { get; }
	float heat { get; }
	bool canBoost { get; }
	bool paused { get; set; }
	Signal<FloatEvent> onUpdateHeat { get; }
	Signal<bool> onOverheat { get; }
	void Boost (float dT);
	void Update (float dT);
}
