/*
 * Perk contract: identity, localized text, flags, projectile hooks for fire and hit, and Apply on
 * a chassis mediator; also declares ModifyPrj.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// FireRound on the weapon view takes a ModifyPrj as its optional modify argument.
/// </summary>
public delegate List<Projectile_View> ModifyPrj (List<Projectile_View> prj, ProjectileData data, float dT);

public interface IPerk {
	string perkID { get ; }
	int maxCopies { get ; }
	LangKeyData perkName { get ; }
	LangKeyData perkInfo { get ; }
	GameObject gameObject { get; }
	bool visible { get; }
	bool mini { get; }
	bool basic { get; }
	bool modifyPrjFire { get; }
	bool modifyPrjHit { get; }
	List<Projectile_View> ModifyPrjFire (List<Projectile_View> prj, ProjectileData data, float dT);
	List<Projectile_View> ModifyPrjHit (List<Projectile_View> prj, ProjectileData data, float dT);
	void Apply (IChassis_Mediator med);
}
