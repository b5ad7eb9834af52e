/*
 * World-space name label for a pickup that copies its canvas camera's rotation each frame, so it
 * faces the same way as the camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupLabel : MonoBehaviour {
	private Transform	_transform;
	private Canvas		_canvas;
	private Text		_txt;
	
	/// <summary>
	/// Writes to the canvas cached in Awake, so it must be set after Awake has run.
	/// </summary>
	public Camera cam {
		set { _canvas.worldCamera = value; }
	}
	
	private void Awake() {
		_transform = transform;
		_canvas = GetComponent<Canvas>();
		_txt = GetComponentInChildren<Text>();
	}

	public void Init(string name) {
		_txt.text = name;
	}
	
	private void Update() {
		if (_canvas.worldCamera != null) {
			_transform.rotation = _canvas.worldCamera.transform.rotation;
		}
	}
}
