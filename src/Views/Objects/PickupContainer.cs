/*
 * Exposes a pickup root's mount and bubble renderer, using its own transform as the mount when
 * none is set.
 */
using UnityEngine;

public class PickupContainer : MonoBehaviour {
    [SerializeField]
    Transform _mount;
    public Transform mount {
        get { return _mount; }
    }

    [SerializeField]
    Renderer _bubble;
    public Renderer bubble {
        get { return _bubble; }
    }

    void Awake() {
        if(_mount == null) {
            _mount = transform;
        }
    }
}
