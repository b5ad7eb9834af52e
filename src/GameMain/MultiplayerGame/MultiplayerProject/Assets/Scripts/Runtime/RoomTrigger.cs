/*
 * Passes every collider entering this trigger to the assigned room's Trigger method.
 */
using UnityEngine;

public class RoomTrigger : MonoBehaviour
{
    public Room room;

    void OnTriggerEnter(Collider col)
    {
        room.Trigger(col);
    }
}
