/*
 * Base progress bar that holds a value and a maximum and reruns Scale whenever either changes. The
 * base Scale only marks the StaticChild components under the bar, gathered in Awake, for update;
 * subclasses draw the fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {
	[SerializeField] private float	_val	= 0.0f;
	private StaticChild[] _sChildren = null;
	
	private float _max = 1.0f;

	public float val {
		protected get { return _val; }
		set {
			_val = value;
			Scale();
		}
	}

	public float max {
		protected get { return _max; }
		set {
			_max = value;
			Scale();
		}
	}

	public virtual Color col {
		get; set;
	}

	protected virtual void Scale() {
		if (_sChildren != null) {
			foreach (StaticChild sc in _sChildren) {
				sc.MarkForUpdate();
			}
		}
	}

	protected virtual void Awake() {
		_sChildren = GetComponentsInChildren<StaticChild>(true);
	}
}
