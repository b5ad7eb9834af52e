/*
 * Whenever the VR mode switches, swaps each shared material to the other member of its mono/stereo
 * pair, in the direction that stereo gives.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SwapMaterialOnVR : ActionOnSwitchVR
{
    [Tooltip("Any instances of MONO material will be replaced with STEREO material")]
    [SerializeField]
    MatSwap[] _swaps;

    protected override void OnSwitchVR(bool stereo)
    {
        MeshRenderer rend = GetComponent<MeshRenderer>();
        Material[] mats = rend.sharedMaterials;
        for (int i = 0; i < mats.Length; ++i)
            for (int j = 0; j < _swaps.Length; ++j)
            {
                Material from = stereo ? _swaps[j].mono : _swaps[j].stereo;
                Material to = stereo ? _swaps[j].stereo : _swaps[j].mono;
                if (mats[i] == from) mats[i] = to;
            }
        // sharedMaterials returns a copy, so the edited array must be assigned back to take
        // effect.
        rend.sharedMaterials = mats;
    }

    [System.Serializable]
    struct MatSwap {
        public Material mono, stereo;
    }
}
