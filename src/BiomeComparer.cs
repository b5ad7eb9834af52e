using System.Collections.Generic;

// required to enable the use of an enum as a dictionary key
public class BiomeComparer : IEqualityComparer<Biome>
{
    public bool Equals(Biome x, Biome y)
    {
        return x == y;
    }

    /// <summary>
    /// The enum value itself is the hash, so equal biomes always share a bucket.
    /// </summary>
    public int GetHashCode(Biome obj)
    {
        return (int)obj; // cast the enum to an int
    }
}
