/*
 * On Awake, replaces every shared material that equals an entry's pc with that entry's redux.
 */
using UnityEngine;
public class SwapMatOnRedux : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Any instances of MONO material will be replaced with STEREO material")]
    MatSwap[] _swaps;

    private void Awake()
    {
        MeshRenderer rend = GetComponent<MeshRenderer>();
        Material[] mats = rend.sharedMaterials;
        // Entries are applied in order to the same slot, so a later entry can replace a redux
        // again.
        for (int i = 0; i < mats.Length; ++i)
            for (int j = 0; j < _swaps.Length; ++j)
                if (mats[i] == _swaps[j].pc) mats[i] = _swaps[j].redux;
        rend.sharedMaterials = mats;
    }

    [System.Serializable]
    struct MatSwap
    {
        public Material pc, redux;
    }
}
