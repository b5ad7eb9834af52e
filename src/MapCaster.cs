/*
 * Reveals a map item once player ONE's camera has line of sight to it. A coroutine polls every
 * _visUpdateTime seconds with a raycast limited to _visDistance and the enemy-visibility layers,
 * and ends once the item is visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapCaster : MapItem
{
    [SerializeField]
    private Collider _col;
    [SerializeField]
    private bool _invisibleCollider;

    private float _visUpdateTime = 0.2f;
    private float _visDistance = 300f;

    [Inject]
    public ISetting<Dictionary<PlayerID, ICameraController>> _camCtrls { get; set; }
    [Inject(SWorld.lENEMY_VIS_LAYERS)]
    public ISettingWriter<LayerMask> _enemyVisLayers { get; set; }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(VisCheck());
    }

    private IEnumerator VisCheck()
    {
        // A random start delay spreads the checks of many casters across frames.
        yield return new WaitForSeconds(Random.Range(0f, _visUpdateTime));

        WaitForSeconds wait = new WaitForSeconds(_visUpdateTime);
        ICameraController icc = null;

        while (!visible)
        {
            // The camera controller is cached once player ONE has one; until then each tick just
            // waits.
            if (icc != null || _camCtrls.val.TryGetValue(PlayerID.ONE, out icc))
            {
                Vector3 iccp = icc.pos;
                RaycastHit hit;
                if (_invisibleCollider)
                {
                    // With an invisible collider the ray goes from the item toward the camera and
                    // counts only if its first hit is a chassis owned by a real player.
                    if (Physics.Raycast(transform.position, iccp - transform.position, out hit, _visDistance, _enemyVisLayers.val.value))
                    {
                        IChassis_Mediator icm = hit.collider.GetComponentInParent<IChassis_Mediator>();
                        if (icm != null &&
                            icm.playerID != PlayerID.AI &&
                            icm.playerID != PlayerID.NONE)
                        {
                            MakeVisible();
                        }
                    }
                }
                else if (Physics.Raycast(iccp, transform.position - iccp, out hit, _visDistance, _enemyVisLayers.val.value) && hit.collider == _col)
                {
                    // Otherwise the ray runs from the camera and must hit this item's own collider
                    // first.
                    MakeVisible();
                }
            }

            yield return wait;
        }
    }
}
