using UnityEngine;

// Transform helpers for actors, which live one level under a scene-root container.
public static class Ext_Transform_RootMinusOne
{
    // The ancestor just below the scene root (the transform itself when it has no parent).
    public static Transform RootMinusOne(this Transform t)
    {
        while (t.parent != null && t.parent.parent != null) t = t.parent;
        return t;
    }

    public static void SetLayerRecursive(this Transform t, int layer)
    {
        t.gameObject.layer = layer;
        foreach (Transform child in t) child.SetLayerRecursive(layer);
    }
}
