using UnityEngine;
using System.Collections.Generic;

// Custom comparer for the ModuleFactor enum
public class ModuleFactorComparer : IEqualityComparer<ModuleFactor> 
{
    // Since enums are value types, the == operator will
    // return true if they're equal
    public bool Equals(ModuleFactor x, ModuleFactor y)
    {
        return x == y;
    }

    // If Equals() returns true for a pair of objects 
    // then GetHashCode() must return the same value for these objects.
    public int GetHashCode(ModuleFactor obj)
    {
        return (int)obj;        
    }
}
