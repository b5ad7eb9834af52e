/*
 * Makes a RectTransform keep its layout as if it were a child of a fixed reference parent. Awake
 * records its anchored position, scale and rotation in that parent's space. After MarkForUpdate,
 * the next LateUpdate reapplies those values there and moves the object back to its real parent,
 * keeping the world pose at each move.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class StaticChild : MonoBehaviour
{
    [SerializeField] private RectTransform _staticParent;

    private RectTransform _myParent;
    private RectTransform _myRT;
    private Vector3 _staticAnchoredPos;
    private Vector3 _staticScale;
    private Quaternion _staticRot;

    private bool _update;

    private void Awake()
    {
        _myParent = transform.parent as RectTransform;
        _myRT = transform as RectTransform;

        // Reparenting with the world pose kept turns the current pose into values local to
        // _staticParent.
        transform.SetParent(_staticParent, worldPositionStays:true);
        _staticAnchoredPos = _myRT.anchoredPosition3D;
        _staticScale = _myRT.localScale;
        _staticRot = _myRT.localRotation;
        transform.SetParent(_myParent, worldPositionStays:true);
    }
    private void LateUpdate()
    {
        // This is a one-shot flag, so several MarkForUpdate calls in one frame apply only once.
        if (_update) {
            transform.SetParent(_staticParent, worldPositionStays:true);
            _myRT.localRotation = _staticRot;
            _myRT.anchoredPosition3D = _staticAnchoredPos;
            _myRT.localScale = _staticScale;
            transform.SetParent(_myParent, worldPositionStays:true);
            _update = false;
        }
    }

    public void MarkForUpdate()
    {
        _update = true;
    }
}
