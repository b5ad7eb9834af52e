// Stand-in for UnityEngine: LayerMask with a fixed table of layer names
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers, then the layers src/ names, from 8 up, and the layers of the pickups and of the player's own triggers
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Environment", "StaticProps", "Props", "PlayerShields", "EnemyShields", "IgnorePickups", "DoorTrigger", "Transparent",
            "Map", "Pathnode", "Enemies", "Player", "PlayerProjectiles", "PlayerProjectilesSolid", "EnemyProjectiles", "EnemyProjectilesSolid",
            "Shunt", "Pickups", "PickupBodies", "PickupAttractor", "PlayerTrigger",
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            return Array.IndexOf(s_Names, name);
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (string n in names)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
