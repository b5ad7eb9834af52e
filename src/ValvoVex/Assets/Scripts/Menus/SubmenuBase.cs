using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using strange.extensions.injector.api;

/// <summary>
/// This is used to house common/boilerplate code for submenus.
/// It is not required by any means: it only springs from the laziness of not implementing this in every menu.
/// </summary>
public abstract class SubmenuBase : strange.extensions.mediation.impl.View, IGuiOpenable
{
	private const string KNAME = "menu_name";

	#region Inspector
	[SerializeField]
	protected MenuStyle style;
	#endregion

	protected PlayerID _playerID;
	private RectTransform[] _layoutsToRebuild;
	private LangKeyData _menuName;

	private Signal<SubmenuBase, bool, bool> _onModal = new Signal<SubmenuBase, bool, bool>();

	#region Injections
	[Inject]
	public IInjectionBinder injectionBinder { get; set; }
	#endregion

	#region Publics
	/// <summary>
	/// Default UnityAction passed to every UIInteractable in the prefab. Must be set before Start. Typically done in the parent menu.
	/// </summary>
	public UnityAction btnClick;

	/// <summary>
	/// Default UnityAction passed to every UIInteractable in the prefab. Must be set before Start. Typically done in the parent menu.
	/// </summary>
	public UnityAction btnHover;

	/// <summary>
	/// Automated references for cases where the prefab is the same for players, but differences need to be handled in the submenu:
	/// ie, as a useful reference.
	/// </summary>
	virtual public bool useMe { get { return true; } }
	#endregion

	#region Internals
	protected string kMiscObj { get { return LangObjs.MENU_MISC; } }

	abstract protected Transform[] layoutsToRebuild { get; }

	/// <summary>
	/// A string reference to the master Lang "OBJ" field: this must be set for localization purposes.
	/// </summary>
	abstract protected string kObj { get; }
	#endregion

	#region IGuiOpenable
	/// <summary>
	/// Called when the submenu is modal/active/instantiated.
	/// </summary>
	public Signal<SubmenuBase, bool, bool> onModal { get { return _onModal; } }

	public IGuiOpenable parent { private get; set; }

	public bool isOpen { get { return useMe && (parent != null && parent.isOpen && gameObject.activeInHierarchy); } }
	#endregion

	#region IGuiElement
	public virtual UnityEngine.GameObject defaultElement {
		get {
			// default to base
			UIInteractable uii = GetComponentInChildren<UIInteractable>(true);
			if (uii != null) {
				return uii.gameObject;
			}

			// try with prefab reference
			var mge = GetComponentInChildren<MenuGuiElement>(true);
			if (mge != null) {
				return mge.defaultSelection;
			}

			return null;
		}
	}
	#endregion

	/// <summary>
	/// The default title of this submenu; is built from the kObj defined by childed classes.
	/// </summary>
	public LangKeyData menuName {
		get {
			if (_menuName == null)
				_menuName = new LangKeyData(kObj, KNAME);
			return _menuName;
		}
	}

	/// <summary>
	/// Must be called by parent on this submenu in order to properly resolve Lang and Modifier statics.
	/// </summary>
	public virtual void SetupPlayerID(PlayerID pid)
	{
		_playerID = pid;
	}

	protected override void Start()
	{
		if (!useMe)
			return;

		if (_playerID == PlayerID.NONE)
			throw new System.Exception("Submenus must have SetupPlayerID called before Start!");

		base.Start();

		// assign held UIInteractables to this
		foreach (var uii in GetComponentsInChildren<UIInteractable>(true)) {
			uii.parent = this;
			uii.playBtnClick = btnClick;
			uii.playBtnSelect = btnHover;
		}
	}

	public void Select(GameObject go, bool delay = false)
	{
		parent.Select(go, delay);
	}
	public void Select(UIInteractable uii, bool delay = false)
	{
		parent.Select(uii, delay);
	}

	public virtual void PostOpen()
	{
	}

	public virtual void PreClose()
	{
	}

	#region Setup

	protected MenuSliderElement SetupSlider(MenuSliderElement prefab,
																						UnityAction<float> changeValueAction,
																						Transform parent,
																						float initVal,
																						float minVal,
																						float maxVal,
																						string labelObj,
																						string labelKey,
																						string[] valFields = null,
																						string[] labelFields = null)
	{
		var obj = GameObject.Instantiate(prefab);
		obj.GetComponent<RectTransform>().SetParent(parent, false);
		obj.onValueChanged.AddListener(changeValueAction);
		obj.min = minVal;
		obj.max = maxVal;
		obj.value = initVal;
		obj.SetLabel(labelObj, labelKey, labelFields);
		SetupButtonEvents(obj.gameObject);

		return obj;
	}

	protected MenuBetterSliderElement SetupBetterSlider(MenuBetterSliderElement prefab,
																																					UnityAction<float> changeValueAction,
																																					Transform parent,
																																					float initVal,
																																					float minVal,
																																					float maxVal,
																																					float increment,
																																					int valSigFigs,
																																					string labelObj,
																																					string labelKey,
																																					string[] valFields = null,
																																					string[] labelFields = null)
	{
		var obj = GameObject.Instantiate(prefab);
		obj.GetComponent<RectTransform>().SetParent(parent, false);
		obj.onValueChanged.AddListener(changeValueAction);
		obj.min = minVal;
		obj.max = maxVal;
		obj.increment = increment;
		obj.valSigFigs = valSigFigs;
		obj.value = initVal;
		obj.SetLabel(labelObj, labelKey, labelFields);
		SetupButtonEvents(obj.gameObject);

		return obj;
	}

	protected MenuButtonElement SetupButton(MenuButtonElement prefab,
																							UnityAction clickAction,
																							Transform parent,
																							string initValObj,
																							string initValKey,
																							string labelObj = null,
																							string labelKey = null,
																							string[] valFields = null,
																							string[] labelFields = null)
	{
		var obj = GameObject.Instantiate(prefab);
		obj.GetComponent<RectTransform>().SetParent(parent, false);
		obj.onClick.AddListener(clickAction);
		obj.SetValue(initValObj, initValKey, valFields);
		obj.SetLabel(labelObj, labelKey, labelFields);
		SetupButtonEvents(obj.gameObject);

		return obj;
	}

	protected MenuButtonApplyElement SetupApplyButton(MenuButtonApplyElement prefab,
																										UnityAction clickAction,
																										UnityAction applyAction,
																										Transform parent,
																										string initValObj,
																										string initValKey,
																										string labelObj = null,
																										string labelKey = null,
																										string[] valFields = null,
																										string[] labelFields = null)
	{
		var obj = GameObject.Instantiate(prefab);
		obj.GetComponent<RectTransform>().SetParent(parent, false);
		obj.onClick.AddListener(clickAction);
		obj.onApply.AddListener(applyAction);
		obj.SetValue(initValObj, initValKey, valFields);
		obj.SetLabel(labelObj, labelKey, labelFields);
		SetupButtonEvents(obj.gameObject);

		return obj;
	}

	protected MenuBidirectionalElement SetupBidirButton(MenuBidirectionalElement prefab,
																											UnityAction prevAction,
																											UnityAction nextAction,
																											Transform parent,
																											string initValObj,
																											string initValKey,
																											string labelObj = null,
																											string labelKey = null,
																											string[] valFields = null,
																											string[] labelFields = null)
	{
		var obj = GameObject.Instantiate(prefab);
		obj.GetComponent<RectTransform>().SetParent(parent, false);
		obj.onPrev.AddListener(prevAction);
		obj.onNext.AddListener(nextAction);
		obj.SetValue(initValObj, initValKey, valFields);
		obj.SetLabel(labelObj, labelKey, labelFields);
		SetupButtonEvents(obj.gameObject);

		return obj;
	}

	protected MenuBidirectionalApplyElement SetupBidirApplyButton(MenuBidirectionalApplyElement prefab,
																															UnityAction prevAction,
																															UnityAction nextAction,
																															UnityAction applyAction,
																															Transform parent,
																															string initValObj,
																															string initValKey,
																															string labelObj = null,
																															string labelKey = null,
																															string[] valFields = null,
																															string[] labelFields = null)
	{
		var obj = GameObject.Instantiate(prefab);
		obj.GetComponent<RectTransform>().SetParent(parent, false);
		obj.onPrev.AddListener(prevAction);
		obj.onNext.AddListener(nextAction);
		obj.onApply.AddListener(applyAction);
		obj.SetValue(initValObj, initValKey, valFields);
		obj.SetLabel(labelObj, labelKey, labelFields);
		SetupButtonEvents(obj.gameObject);

		return obj;
	}

	protected MenuLabelElement SetupLabel(MenuLabelElement prefab,
																		Transform parent,
																		string obj,
																		string key,
																		string[] fields = null)
	{
		var o = GameObject.Instantiate(prefab);
		o.GetComponent<RectTransform>().SetParent(parent, false);
		o.SetLabel(obj, key, fields);

		return o;
	}

	protected GameObject SetupMisc(GameObject prefab,
																 Transform parent)
	{
		var obj = GameObject.Instantiate(prefab);
		obj.GetComponent<RectTransform>().SetParent(parent, false);

		return obj;
	}
	#endregion

	/// <summary>
	/// Call this after laying out a bunch of UI objects to rebuild any arbitrary layouts held in layoutsToRebuild.
	/// </summary>
	protected void PostLayout()
	{
		if (_layoutsToRebuild == null) {
			_layoutsToRebuild = new RectTransform[layoutsToRebuild.Length];
			for (int i = 0; i < layoutsToRebuild.Length; ++i) {
				_layoutsToRebuild[i] = layoutsToRebuild[i] as RectTransform;
			}
		}

		foreach (var rt in _layoutsToRebuild) {
			LayoutRebuilder.MarkLayoutForRebuild(rt);
		}
	}

	private void SetupButtonEvents(GameObject go)
	{
		// one for me
		var me = go.GetComponent<UIInteractable>();
		if (me != null) {
			me.playBtnClick = btnClick;
			me.playBtnSelect = btnHover;
		}

		// any for others
		foreach (var child in go.GetComponentsInChildren<UIInteractable>(true)) {
			child.playBtnClick = btnClick;
			child.playBtnSelect = btnHover;
		}
	}
}
