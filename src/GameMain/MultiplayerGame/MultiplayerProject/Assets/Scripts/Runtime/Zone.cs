/*
 * Groups rooms under one key colour. Lock and Unlock set or clear each room's zoneLocked flag and
 * skip null entries. FinalLock also walks every exit of each room. Where an exit leads into a room
 * with no zone, the door between them gets this zone's colour. If neither side has a door, one is
 * made from the biome's door prefabs and fitted. A coloured key cube is then placed at that exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Zone
{
    public bool criticalPathZone;
    public List<Room> rooms = new List<Room>();
    public DoorKeyColour colour;

    public void Lock()
    {
        foreach (var r in rooms)
        {
            if (r != null)
                r.zoneLocked = true;
        }
    }

    public void Unlock()
    {
        foreach (var r in rooms)
        {
            if (r != null)
                r.zoneLocked = false;
        }
    }

    public void FinalLock()
    {
        Lock();
        foreach (var r in rooms)
        {
            LockExit(r.zAlignedExit);
            foreach (var e in r.otherExits)
            {
                LockExit(e);
            }
        }
    }

    public void LockExit(RoomExit exit)
    {
        if (exit.connectingExit == null)
            return;

        var connectedRoom = exit.connectingExit.room;
        // Exits into rooms that already belong to a zone, including this one, are left unchanged.
        if (connectedRoom != null && connectedRoom.zone == null)
        {
            GameObject door;
            if (exit.door != null)
                door = exit.door;
            else if (exit.connectingExit.door != null)
                door = exit.connectingExit.door;
            else
                door = null;
            if (door != null)
            {
                var doorComponent = door.GetComponentInChildren<Door>();
                doorComponent.keyColour = colour;
            }
            else
            {
                var doorPrefab = exit.room.biomeGen.biomeSettings.doors[Rand.R(0, exit.room.biomeGen.biomeSettings.doors.Length)];
                door = UnityEngine.Object.Instantiate(doorPrefab);
                door.transform.position = exit.exit.transform.position;
                // Puts the door midway between the two exits; for example, exits at z 0 and z 4
                // give z 2.
                door.transform.position = (exit.exit.transform.position + exit.connectingExit.exit.transform.position) * 0.5f;
                door.transform.rotation = exit.exit.transform.rotation;
                door.transform.parent = exit.exit.transform;
                var doorComponent = door.GetComponentInChildren<Door>();
                doorComponent.keyColour = colour;
                exit.door = door;
                ClusterGen.FitDoorToExit(door, exit, exit.room.biomeGen.biomeSettings.doorMargin);
            }

            // Fetches a prefab named Cube followed by the colour's enum name and parents it at
            // this exit.
            var fetchedKey = Prefabs.Fetch("Cube" + colour.ToString());
            fetchedKey.transform.parent = exit.exit.transform;
            fetchedKey.transform.position = exit.exit.transform.position;
        }
    }
}
