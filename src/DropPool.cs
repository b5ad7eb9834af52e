/*
 * Links the drop category enum to the entry type, so a generic pool can hold weighted drop
 * entries.
 */
using System;

[Serializable]
public class DropPool : SL0Pool<DropPool.DropType, DropData>
{
    public enum DropType
    {
        /// <summary>
        /// Explicit numbers keep serialized values fixed even if members are reordered.
        /// </summary>
        SUBPOOL = 0,

        NANITES = 1,
        AMMO = 2,

        PRIMARY = 3,
        SECONDARY = 4,

        ITEM = 5,

        // hulls
        ENGINE = 6,
        HULL = 7,
        HP = 8
    }
}

public class DropData : SL0PoolData<DropPool.DropType>
{
}
