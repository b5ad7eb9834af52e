/*
 * Progress bar that animates transforms from the ratio val/max through per-axis curves. Awake
 * records each target's starting rotation, scale and position; Scale then offsets rotation and
 * position from those, multiplies the scale, and finally marks static children for update.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarAnim : ProgressBar {
	[SerializeField, Header("Children")]	private Image		_fill		= null;
	
	[SerializeField]	private Transform	_moveMe				= null;
	[SerializeField]	private bool		_moveIsRectTransform = true;
	private RectTransform		_moveMeRT			= null;
	/// <summary>
	/// The cast gives null if _moveMe is not a RectTransform, so _moveIsRectTransform must only be
	/// set for one.
	/// </summary>
	private RectTransform moveMeRT { get { if (_moveMeRT == null) {
		_moveMeRT = _moveMe as RectTransform; } return _moveMeRT; } }
	
	[SerializeField]	private Transform	_rotateMe			= null;
	
	[SerializeField]	private Transform	_scaleMe			= null;
	
	[SerializeField, Header("Position")] private AnimationCurve	_posX	= null;
	[SerializeField] private AnimationCurve	_posY	= null;
	[SerializeField] private AnimationCurve	_posZ	= null;
	
	[SerializeField, Header("Rotation")] private AnimationCurve	_rotX	= null;
	[SerializeField] private AnimationCurve	_rotY	= null;
	[SerializeField] private AnimationCurve	_rotZ	= null;
	
	[SerializeField, Header("Scale")] private AnimationCurve	_scaleX	= null;
	[SerializeField] private AnimationCurve	_scaleY	= null;
	[SerializeField] private AnimationCurve	_scaleZ	= null;
	
	private Vector3 _initScale;
	private Vector3 _initRot;
	private Vector3 _initPos;

	public override Color col {
		get { return _fill.color; }
		set { _fill.color = value; }
	}

	protected override void Awake() {
		base.Awake();
		if (_scaleMe) {
			_initScale = _scaleMe.localScale;
		}
		if (_moveMe) {
			if (_moveIsRectTransform) {
				_initPos = moveMeRT.anchoredPosition3D;
			} else {
				_initPos = _moveMe.localPosition;
			}
		}
		if (_rotateMe) {
			_initRot = _rotateMe.localRotation.eulerAngles;
		}
	}

	/// <summary>
	/// Applies the serialized starting value once the initial transforms are recorded.
	/// </summary>
	private void Start() {
		Scale();
	}

	protected override void Scale() {
		// A zero maximum leaves everything as it is, static children included.
		if (max == 0.0f) {
			return;
		}
		
		if (_rotateMe) {
			// Missing curves add no rotation; the ratio is not clamped, so values past max sample
			// the curve beyond its last key.
			Vector3 ang = new Vector3(_rotX != null ? _rotX.Evaluate(val/max) : 0.0f,
							_rotY != null ? _rotY.Evaluate(val/max) : 0.0f,
							_rotZ != null ? _rotZ.Evaluate(val/max) : 0.0f);
			_rotateMe.localRotation = Quaternion.Euler(ang + _initRot);
		}
		
		if (_scaleMe) {
			// Curves multiply the starting scale and a missing one keeps it, e.g. val 50 of max
			// 100 with a curve value of 2 at 0.5 turns a starting x of 1.5 into 3.
			Vector3 scale = new Vector3((_scaleX != null ? _scaleX.Evaluate(val/max) : 1.0f) * _initScale.x,
							(_scaleY != null ? _scaleY.Evaluate(val/max) : 1.0f) * _initScale.y,
							(_scaleZ != null ? _scaleZ.Evaluate(val/max) : 1.0f) * _initScale.z);
			_scaleMe.localScale = scale;
		}
		
		if (_moveMe) {
			Vector3 tran = new Vector3(_posX != null ? _posX.Evaluate(val/max) : 0.0f,
							_posY != null ? _posY.Evaluate(val/max) : 0.0f,
							_posZ != null ? _posZ.Evaluate(val/max) : 0.0f);
			tran += _initPos;
			
			if (_moveIsRectTransform) {
				moveMeRT.anchoredPosition3D = tran;
			} else {
				_moveMe.localPosition = tran;
			}
		}
		base.Scale();
	}
}
