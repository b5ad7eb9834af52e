/*
 * Each lookup asks Unity for every Component in the chosen range and keeps those that can be cast
 * to T, so T may be any interface; the single-result forms take the first match in the order Unity
 * returns.
 */
using System.Collections.Generic;
using UnityEngine;

// Finds components by an interface they implement, on an object, its children or its parents.
public static class Ext_MB_GetInterface
{
    /// <summary>
    /// Returns default(T), null for an interface, when nothing matches.
    /// </summary>
    static T First<T>(Component[] comps)
    {
        foreach (Component c in comps)
            if (c is T t) return t;
        return default(T);
    }

    public static T GetInterface<T>(this GameObject go)
    {
        return First<T>(go.GetComponents<Component>());
    }

    public static T GetInterfaceInChildren<T>(this GameObject go, bool includeInactive = false)
    {
        return First<T>(go.GetComponentsInChildren<Component>(includeInactive));
    }

    public static T GetInterfaceInParent<T>(this GameObject go)
    {
        return First<T>(go.GetComponentsInParent<Component>());
    }

    public static IEnumerable<T> GetInterfacesInChildren<T>(this GameObject go, bool includeInactive = false)
    {
        var found = new List<T>();
        foreach (Component c in go.GetComponentsInChildren<Component>(includeInactive))
            if (c is T t) found.Add(t);
        return found;
    }
}
