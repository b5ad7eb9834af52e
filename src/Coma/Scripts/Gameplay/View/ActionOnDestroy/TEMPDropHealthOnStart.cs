/*
 * On start, spawns a health pickup here and makes it a child, keeping its world position.
 */
using UnityEngine;

public class TEMPDropHealthOnStart : MonoBehaviour {
    void Start() {
        SpawnUtil.SpawnHealth(transform.position, false).transform.SetParent(transform, true);
    }
}
