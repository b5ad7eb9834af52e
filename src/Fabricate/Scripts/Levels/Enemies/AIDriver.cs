/*
 * Drives an enemy from a coroutine that ticks at the configured AI rate. Each tick it records
 * where each player in sight was last seen, switches between a visible and a hidden action queue
 * when a player's visibility changes, and then updates the shared action queue. Every action aims
 * at player ONE's last seen position: the visible queue seeks and fires, while the hidden one only
 * seeks. Inject and SetOutput must both run before Start, which builds the actions from the
 * injected queue and the output delegates.
 */
using System.Collections.Generic;
using Fusion;
using strange.extensions.injector.api;
using UnityEngine;

public class AIDriver : MonoBehaviour, IAIDriver {
	[SerializeField] private float _visionThreshold = 50f;
	[SerializeField] private float _approachThreshold = 10f;
	[SerializeField] private float _approachZero = 3.0f;

	[SerializeField] private float _angleApproachThreshold = 20f;
	[SerializeField] private float _angleApproachZero = 0.5f;
	[SerializeField] private float _angleThrustThreshold = 45f;
	[SerializeField] private float _angleThrustZero = 5f;
	[SerializeField] private float _angleFireThreshold = 5f;

	[SerializeField] private float _fireThreshold = -1f;
	[SerializeField] private float _fireTime = 2f;
	[SerializeField] private float _pauseBetweenFire = 2f;

	[SerializeField] private float _avoidSphereRadius = 1.65f; // edge = 4, corner = 2.82...
	[SerializeField] private float _avoidSphereLength = 2f;
	[SerializeField] private float _avoidStrength = 5f;
	[SerializeField] private int _avoidSmoothSamples = 5;

	protected IAIInput _output;
	protected IActionQ _actions;
	protected IGPlayerTransforms _playerTransforms;
	protected Transform _transform;
	protected ActionQ _onVisible = new ActionQ();
	protected ActionQ _onInvisible = new ActionQ();
	/// <summary>
	/// Last seen position per player. Entries are overwritten but never removed, so actions keep
	/// steering toward where a player was last seen.
	/// </summary>
	protected Dictionary<PlayerID, Vector3> _crumbs = new Dictionary<PlayerID, Vector3>();
	protected Dictionary<PlayerID, bool> _canSee = new Dictionary<PlayerID, bool>();
	protected ISetting<LayerMask> _visible;
	protected ISetting<string> _playerLayerName;
	protected ISetting<float> _aiRate;

	//Avoidance
	protected ISetting<LayerMask> _avoidLayers;
	protected ISetting<string> _shuntLayerName;

	public virtual void Inject(IInjectionBinder ib) {
		_actions = ib.GetInstance<IActionQ>();
		_playerTransforms = ib.GetInstance<IGPlayerTransforms>(PlayerID.ONE);
		_visible = ib.GetInstance<ISetting<LayerMask>>(SWorld.lENEMY_VIS_LAYERS);
		_playerLayerName = ib.GetInstance<ISetting<string>>(SWorld.sPLAYER_LAYER);
		_aiRate = ib.GetInstance<ISetting<float>>(SPerf.fAI_RATE);

		_avoidLayers = ib.GetInstance<ISetting<LayerMask>>(SWorld.lENEMY_AVOID_LAYERS);
		_shuntLayerName = ib.GetInstance<ISetting<string>>(SWorld.sSHUNT_LAYER);
	}

	public void SetOutput(IAIInput op) {
		_output = op;
	}

	protected virtual void Start() {
		_transform = transform;

		// Dynamically populate Q action
		foreach(var q in SetupQVisible()) {
			_onVisible.PushFront(q);
		}
		foreach(var q in SetupQInvisible()) {
			_onInvisible.PushFront(q);
		}

		// The visible queue ends up in front. Both sub-queues are blocking, so the hidden queue
		// runs only while the visible one is paused, and the first SetVisible call sets that
		// before the first queue update.
		_actions.PushFront(_onInvisible);
		_actions.PushFront(_onVisible);

		StartCoroutine(AILoop());
	}

	protected virtual List<IQAction> SetupQVisible() {
		return (new List<IQAction>() { 
			ActionFire(),
			ActionSeekRot(),
			ActionSeekTrans(_approachThreshold, _approachZero)
		});
	}

	/// <summary>
	/// While hidden, the translate action uses approachZero as its approach distance and zero as
	/// its stop distance, so it flies right up to the last seen position.
	/// </summary>
	protected virtual List<IQAction> SetupQInvisible() {
		return (new List<IQAction> {
			ActionSeekRot(),
			ActionSeekTrans(_approachZero, 0)
		});
	}

	protected System.Collections.IEnumerator AILoop() {
		while(true) {
			// A zero rate setting falls back to 20 ticks per second, which is 0.05 s per tick. The
			// queue is given this nominal step rather than measured time.
			float rate = (_aiRate.val == 0f) ? 20 : _aiRate.val;
			// Nothing updates unless player ONE exists and is within 100 units, but the wait below
			// still runs, so the loop keeps polling.
			if(_playerTransforms.val.ContainsKey(PlayerID.ONE) &&
				Vector3.Distance(_playerTransforms.val[PlayerID.ONE].position, transform.position) < 100f) {

				foreach(KeyValuePair<PlayerID, TransformReader> p in _playerTransforms.val) {
					if(p.Value != null) {
						bool visible = false;

						// A player counts as seen only within vision range and when the first
						// thing the line hits on the visible layers is on the player layer.
						if(Vector3.Distance(p.Value.position, _transform.position) <= _visionThreshold) {
							RaycastHit hit;
							if(Physics.Linecast(_transform.position, p.Value.position, out hit, _visible.val.value) && 
								hit.collider.gameObject.layer == LayerMask.NameToLayer(_playerLayerName.val)) {

								AddCrumb(p.Key, p.Value.position);
								visible = true;
							}
						}

						// Called for every player, so with several players the shared queues
						// follow whichever player's visibility changed last.
						SetVisible(p.Key, visible);
					}
				}

				_actions.Update((1 / rate));
			}
			yield return new WaitForSeconds(1 / rate);
		}
	}

	protected void AddCrumb(PlayerID pid, Vector3 crumb) {
		if(_crumbs.ContainsKey(pid)) {
			_crumbs[pid] = crumb;
		} else {
			_crumbs.Add(pid, crumb);
		}
	}

	/// <summary>
	/// A switch happens on a player's first report and on each change. It resumes the visible queue
	/// and pauses the hidden one, or the reverse.
	/// </summary>
	protected void SetVisible(PlayerID pid, bool visible) {
		bool flag = false;
		if(_canSee.ContainsKey(pid)) {
			flag = !(_canSee[pid] == visible);
			_canSee[pid] = visible;
		} else {
			flag = true;
			_canSee.Add(pid, visible);
		}

		if(flag) {
			if(visible) {
				_onVisible.Resume();
				_onInvisible.Pause();
			} else {
				_onVisible.Pause();
				_onInvisible.Resume();
			}
		}
	}

	/// <summary>
	/// The target delegate handed to every action. It returns player ONE's last seen position, or
	/// null before that player has ever been seen, in which case the actions neither steer nor
	/// fire.
	/// </summary>
	protected Vector3? Output() {
		if(_crumbs.ContainsKey(PlayerID.ONE)) {
			return _crumbs[PlayerID.ONE];
		}
		return null;
	}

	// ====================================================
	// Behaviour Components
	// ====================================================

	protected IQAction ActionSeekTrans(float approach, float min) {
		return (new QA_SeekTransAndAvoid(
			_output.Thrust,
			Output, 
			ref _transform,
			approach,
			min,
			_angleThrustThreshold,
			_angleThrustZero,
			_avoidSphereRadius,
			_avoidSphereLength,
			_avoidStrength,
			_avoidSmoothSamples,
			ref _avoidLayers,
			ref _shuntLayerName
		));
	}

	protected IQAction ActionSeekRot() {
		return (new QA_SeekRot(
			_output.Torque,
			Output,
			ref _transform,
			_angleApproachThreshold,
			_angleApproachZero
		));
	}

	/// <summary>
	/// Holds fire for _fireTime seconds whenever the target is within the fire angle; the -1
	/// distance limit turns the distance check off.
	/// </summary>
	protected IQAction ActionFire() {
		return (new QA_ActionOnAngleDistance(
			new QA_BtnForSeconds(_output.StartFire1,_output.EndFire1, _fireTime, null, true),
			Output,
			ref _transform,
			_angleFireThreshold,
			_fireThreshold,
			_pauseBetweenFire
		));
	}
}
