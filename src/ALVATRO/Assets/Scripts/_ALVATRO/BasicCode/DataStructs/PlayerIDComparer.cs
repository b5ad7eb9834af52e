/*
 * Equality comparer for PlayerID values that tests equality with == and hashes each ID by its int
 * cast.
 */
using System.Collections.Generic;

public struct PlayerIDComparer : IEqualityComparer<PlayerID>
{
    public bool Equals(PlayerID x, PlayerID y)
    {
        return x == y;
    }

    public int GetHashCode(PlayerID obj)
    {
        return (int)obj;
    }
}
