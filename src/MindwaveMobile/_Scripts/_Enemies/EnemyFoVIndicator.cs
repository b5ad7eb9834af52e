/*
 * Tints one material slot on an enemy's mesh to show whether player one's camera is inside the
 * enemy's view cone. Each LateUpdate checks distance, angle and a raycast against the injected
 * visibility layers. It sets the colour to nasty when the ray hits the player layer, and back to
 * the remembered starting colour otherwise. The material instances it touches are kept so
 * PreDestroy can destroy them.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.pool.api;
using strange.extensions.pool.impl;
using System.Collections.Generic;

public class EnemyFoVIndicator : View {
	public Renderer mesh;
	public string colorName;
	public float fov = 25;
	public float range = 100;
	public int materialIndex = 2;
	public Color nasty = Color.red;
	private Color nice;
	public string playerLayer;
	private int _playerLayer;
	private int startFrames;
	private List<Material> _mats = new List<Material>();

	[Inject]
	public ISetting<Dictionary<PlayerID, ICameraController>> camCtrls { get; set; }
	[Inject(SWorld.lENEMY_VIS_LAYERS)]
	public ISetting<LayerMask> visLayers { get; set; }

	private Material mat {
		get {
			Material m = mesh.materials[materialIndex];
			if (!_mats.Contains(m)) {
				_mats.Add( m );
			}
			return m;
		}
	}

	protected override void Awake() {
		base.Awake();
		_playerLayer = LayerMask.NameToLayer(playerLayer);
	}

	private void LateUpdate() {
		startFrames++;
		if (startFrames < 10) return;
		// The first nine frames do nothing. The tenth records the slot's starting colour as nice
		// so later frames can restore it.
		if (startFrames == 10) { nice = mat.GetColor(colorName); return; }
		bool sees = false;
		if (camCtrls.val != null && camCtrls.val.ContainsKey( PlayerID.ONE )) {
			Vector3 dif = camCtrls.val[PlayerID.ONE].gameObject.transform.position - transform.position;
			// Squared lengths are compared to avoid a square root. The angle is measured from
			// forward, so fov 25 means 25 degrees to each side.
			if (dif.sqrMagnitude < range * range && Vector3.Angle( transform.forward, dif) <= fov) {
				RaycastHit rh;
				if (Physics.Raycast( transform.position, dif, out rh, range, visLayers.val.value )) {
					if (rh.collider.gameObject.layer == _playerLayer) {
						sees = true;
						CanSee();
					}
				}
			}
		}
		if (!sees) CantSee();
	}

	private void CanSee() {
		mat.SetColor( colorName, nasty );
	}
	private void CantSee() {
		mat.SetColor( colorName, nice );
	}

	protected override void PreDestroy() {
		base.PreDestroy();
		foreach (Material m in _mats) {
			Destroy( m );
		}
	}
}
