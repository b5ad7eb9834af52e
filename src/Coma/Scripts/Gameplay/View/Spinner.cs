/*
 * Starting from the initial local rotation, adds rate degrees per second to stored Euler angles
 * every frame.
 */
using UnityEngine;

public class Spinner : MonoBehaviour {
    public Vector3 rate;
    private Vector3 euls;

    void Start() {
        euls = transform.localRotation.eulerAngles;
    }

    void Update() {
        euls += rate * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(euls);
    }
}
