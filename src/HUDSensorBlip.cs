/*
 * A pooled HUD blip that plays an envelope: it grows from a fraction of its scale to full scale
 * over the attack time, holds for the sustain share of the total time, then fades its material
 * colour to transparent over the rest. Afterwards it deactivates itself and returns to a static
 * pool, which Create draws from before instantiating a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELDANEX;

public class HUDSensorBlip : MonoBehaviour {
    static List<HUDSensorBlip> _pool = new List<HUDSensorBlip>();

    public static HUDSensorBlip Create(HUDSensorBlip prefab) {
        if (_pool.Count > 0) {
            HUDSensorBlip blip = _pool[_pool.Count - 1];
            blip.gameObject.SetActive(true);
            _pool.RemoveAt(_pool.Count - 1);
            return blip;
        }
        else {
            return Instantiate<HUDSensorBlip>(prefab);
        }
    }

    Vector3 _initScale;
    Transform _transform;
    [SerializeField] Renderer _renderer;

	[SerializeField] float _attackTime = 0.1f, _startScale = 0.3f;
	float _releaseTime;
	Color _initCol, _endCol;
	float _susTime;
	Material _mat;

	void Awake() {
		_mat = _renderer.material;
		_transform = transform;
	}
	public void Setup(float time, Color col, float sustainFrac = 0.2f) {
		// For example, time 1.5 and sustainFrac 0.2 give 0.3 s of hold and 1.2 s of fade, and the
		// attack runs on top of these.
		_susTime = time * sustainFrac;
		_releaseTime = time - _susTime;
		_initCol = _endCol = col;
		_endCol.a = 0;
		_mat.color = _initCol;

		_initScale = _transform.localScale;
		_transform.localScale *= _startScale;

        StartCoroutine(Envelope());
	}

	IEnumerator Envelope() {
		float t = 0;
		while(t < _attackTime) {
			_transform.localScale = Vector3.Lerp(_initScale * _startScale, _initScale, t/_attackTime);
			t += Time.fixedDeltaTime;
			yield return TELDANEX.Wait.fu;
		}
		_transform.localScale = _initScale;
		t = 0;
		while(t < _susTime) {
			t += Time.fixedDeltaTime;
			yield return TELDANEX.Wait.fu;
		}
		t = 0;
		while(t < _releaseTime) {
			_mat.color = Color.Lerp(_initCol, _endCol, t/_releaseTime);
			t += Time.fixedDeltaTime;
			yield return TELDANEX.Wait.fu;
		}
		gameObject.SetActive(false);
		_pool.Add(this);
	}
	void OnDestroy() {
		// Destroys the material instance taken from renderer.material and drops this blip from the
		// pool.
		Destroy(_mat);
		_pool.Remove(this);
	}
}
