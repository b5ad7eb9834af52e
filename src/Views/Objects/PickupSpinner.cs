/*
 * Spins its object about a random world-space axis at a random rate, both picked once in Awake.
 * Setting axis converts a local direction into world space.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class PickupSpinner : MonoBehaviour {

    float _rotRate;
    Vector3 _axis;
    Transform _transform;

    [SerializeField]
    float _maxRotRate = 0.13f;
    [SerializeField]
    float _minRotRate = 0.07f;

    public Vector3 axis {
        get { return _axis; }
        set { _axis = transform.TransformDirection(value.normalized); }
    }

    void Awake() {
        _transform = transform;
        // Rates are in turns per second. The defaults give 0.07 to 0.13 turns, about 25 to 47
        // degrees per second.
        _rotRate = Random.Range(_minRotRate, _maxRotRate) * 360f;
        _axis = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
    }


    void Update () {
        _transform.Rotate(_rotRate * Time.deltaTime * _axis, Space.World);
    }
}
