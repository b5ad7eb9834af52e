using UnityEngine;

public class Spinner : MonoBehaviour {
    public Vector3 rate;

    void Update() {
        var euls = transform.localRotation.eulerAngles;
        euls += rate * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(euls);
    }
}
