/*
 * A key pickup of one colour. Spawn instantiates that colour's prefab from Resources, places it,
 * labels its child Text and stamps the colour on the component. On pickup the colour is set true
 * in the shared injected key dictionary, which locked doors read to decide whether a player may
 * unlock them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DoorKey : Pickup
{
    private const string PATH = "Pickups/Keys/Key";

    public static DoorKey Spawn(DoorKeyColour colour, Vector3 position)
    {
        GameObject result = Instantiate(Resources.Load<GameObject>(PATH + colour.ToString()));
        result.transform.position = position;
        result.GetComponentInChildren<Text>().text = colour.ToString() + " KEY";
        DoorKey keyResult = result.GetComponentInChildren<DoorKey>();
        keyResult.colour = colour;
        return keyResult;
    }

    [Inject]
    public ISettingWriter<Dictionary<DoorKeyColour, bool>> _keysGained { get; set; }

    public DoorKeyColour colour { get; private set; }
    [SerializeField]
    private Renderer _keyMesh;

    protected override bool CanBePickedUp(IPickerUp ipu)
    {
        return ipu.CanPickUp(this);
    }

    protected override void OnPickUp(IPickerUp ipu, bool equipImmediately)
    {
        base.OnPickUp(ipu, equipImmediately);
        _keysGained.val[colour] = true;
        ipu.PickUp(this);
    }
}
