/// <summary>
/// Read-only record of one hit on a mob: when it happened, which player caused it, its damage, and
/// the stun chance and stun-time range given to the constructor.
/// </summary>
public class MobHitData {
	public MobHitData(float t, PlayerID p, float dmg, float stunC, float stunMin, float stunMax) {
		time = t;
		playerID = p;
		damage = dmg;
		stunChance = stunC;
		stunTimeMin = stunMin;
		stunTimeMax = stunMax;
	}

	public float time { get; private set; }
	public PlayerID playerID { get; private set; }
	public float damage { get; private set; }
	public float stunChance { get; private set; }
	public float stunTimeMin { get; private set; }
	public float stunTimeMax { get; private set; }
}
