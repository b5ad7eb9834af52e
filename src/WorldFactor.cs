// World and difficulty multipliers; each one is an ISetting<float> bound under its own name (WorldFactorMgr).
public enum WorldFactor
{
    ENEMY_HEALTH, ENEMY_DMG, ENEMY_KNOCKBACK, ENEMY_STUN_CHANCE, ENEMY_STUN_TIME_MIN, ENEMY_STUN_TIME_MAX,
    ELITE_FLATNESS_SCALE, PLAYER_ENV_DMG, AMMO_DECAY, NANITE_DECAY, AMMO_DROP_AMOUNT, NANOCART_COST
}
