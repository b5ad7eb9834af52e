/*
 * Inventory tile that shows one module's name, icon and size, or a default label and icon while
 * empty. SetModule rebinds the click to send the module to the nearest IGuiInventory up the
 * hierarchy, and selecting a filled tile dispatches onHover with its module.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using strange.extensions.signal.impl;

[RequireComponent(typeof(Button))]
public class ModuleTile : UIInteractable {
	private string	_lObjDefault	= string.Empty;
	private string	_lKeyDefault	= string.Empty;
	private string	_iObjDefault	= string.Empty;
	private string	_iKeyDefault	= string.Empty;
	private string[]			_lFieldsDefault = null;
	private IGuiInventory	_inv	= null;
	private IModule_Mediator	_module;
	
	[SerializeField] private LangText	_icon	= null;
	[SerializeField] private LangText			_label	= null;
	[SerializeField] private Text		_size	= null;
	[SerializeField] private Transform	_subtileParent	= null;
	
	private Signal<IModule_Mediator> _onHover = new Signal<IModule_Mediator>();
	public Signal<IModule_Mediator> onHover { get { return _onHover; } }

	protected IGuiInventory inv {
		get {
			if (_inv == null) {
				_inv = gameObject.GetInterfaceInParent<IGuiInventory>();
			}
			return _inv;
		}
	}

	public IModule_Mediator module { get { return _module; } }
	
	protected override void Awake() {
		base.Awake();
		interactable = false;
	}

	/// <summary>
	/// Clears earlier click listeners first so repeated calls do not stack; _module is set before
	/// interactable because that setter checks hasModule.
	/// </summary>
	public void SetModule(IModule_Mediator mod, bool clickable = true) {
		_module = mod;
		onBtnClick.RemoveAllListeners();
		if (mod == null) {
			interactable = false;
			SetLabelDefault();
			SetIconDefault();
			if (_size) {
				_size.text = string.Empty;
			}
		} else {
			interactable = true;
			if (clickable) {
				onBtnClick.AddListener(delegate() {
					// Reads module at click time and anchors the selection on the sub-tile parent
					// when one is assigned.
					inv.ItemSelect(module, _subtileParent ? _subtileParent : transform);
				});
			}
			_label.Set(LangObjs.COMP_MODULENAMEFULL.obj, LangObjs.COMP_MODULENAMEFULL.key, new string[] {
				_module.moduleName.ToString(), _module.moduleNameModifier.ToString()
			});
			if (_icon) {
				_icon.Set(module.moduleIcon);
			}
			if (_size) {
				_size.text = module.size.ToString();
			}
		}
	}

	public override bool hasModule { get { return _module != null; } }

	/// <summary>
	/// An empty tile stays non-interactable whatever is requested, e.g. setting true with no module
	/// yields false.
	/// </summary>
	public override bool interactable {
		get {
			return base.interactable;
		}
		set {
			base.interactable = hasModule && value;
		}
	}

	/// <summary>
	/// Remembers the default text for later empty states and shows it at once only if the tile is
	/// empty now.
	/// </summary>
	public void SetLabelDefault(string obj, string key, string[] fields = null) {
		_lObjDefault = obj;
		_lKeyDefault = key;
		_lFieldsDefault = fields;
		if (module == null) {
			SetLabelDefault();
		}
	}

	protected void SetLabelDefault() {
		_label.Set(_lObjDefault, _lKeyDefault, _lFieldsDefault);
	}

	public void SetIconDefault(string obj, string key) {
		_iObjDefault = obj;
		_iKeyDefault = key;
		if (module == null) {
			SetIconDefault();
		}
	}

	protected void SetIconDefault() {
		if (_icon) {
			_icon.Set(_iObjDefault, _iKeyDefault);
		}
	}
	
	protected override void PostSelect() {
		if (module != null) {
			onHover.Dispatch(module);
		}
	}
}
