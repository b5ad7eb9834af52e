/*
 * On destroy, unless Disable was called first, takes the objects the drop manager returns for
 * _pool and launches them from this position, one per yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TEMPDropOnDestroy : ActionOnDestroy {
    [SerializeField] DropPoolName _pool;
    bool _doDrop = true;
    [SerializeField] float _dropForceMin = 2000f, _dropForceMax = 4000f;

    [Inject] public IDropMgr _drops { get; set; }
    
    public void Disable() {
        _doDrop = false;
    }

    protected override void DoOnDestroy() {
        base.DoOnDestroy();
        if(_doDrop) Coroutiner.StartCoroutine(Drop(_drops.Drop(_pool), transform.position, _dropForceMin, _dropForceMax));
    }

    IEnumerator Drop(List<GameObject> drops, Vector3 pos, float dropForceMin, float dropForceMax) {
        for(int i = 0; i < drops.Count; i++) {
            var go = drops[i];
            go.transform.position = pos;
            go.transform.rotation = Random.rotation;
            // Force goes along the object's own forward axis, which the random rotation above
            // turns into a random direction; each drop needs a Rigidbody.
            go.GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * Random.Range(dropForceMin, dropForceMax));
            yield return TELDANEX.Wait.eof;
        }
    }
}
