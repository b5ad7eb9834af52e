/*
 * Applies the antialiasing setting to the effect components on this GameObject and applies it
 * again whenever the setting changes or VR is activated. SMAA components are enabled only in SMAA
 * mode. FXAA comes from the post-processing behaviours in VR and from the standard image-effect
 * Antialiasing outside VR, and the other set is disabled.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityStandardAssets.ImageEffects;
using Smaa;
using strange.extensions.mediation.impl;

public enum AntialiasingMode {OFF, NORMAL, FXAA, SMAA}

public class SettingAntialiasingSwitcher : View {
	private ISetting<AntialiasingMode> __mode;
	private IVRManager __vrMgr;

	#region Interface

	[Inject(SPerf.eANTIALIASING)]
	public ISetting<AntialiasingMode> _mode { set { __mode = value; } }

	[Inject]
	public IVRManager _vrMgr { set { __vrMgr = value; } }

	#endregion

	[PostConstruct]
	public void Init () {
		__mode.onChange.AddListener(OnChangeMode);
		__vrMgr.onVrActivate.AddListener(OnChangeVR);
		// Applies the current value once at startup, so the components match before any change
		// event arrives.
		OnChangeMode(__mode.val);
	}

	/// <summary>
	/// Removing both listeners keeps the setting and VR manager from calling into a destroyed view.
	/// </summary>
	protected override void PreDestroy() {
		base.PreDestroy();
		__mode.onChange.RemoveListener(OnChangeMode);
		__vrMgr.onVrActivate.RemoveListener(OnChangeVR);
	}

	private void OnChangeVR(bool stereo) {
		OnChangeMode(__mode.val);
	}

	private void OnChangeMode(AntialiasingMode mode) {
		// smaa records whether at least one SMAA component exists, and SetFXAA uses it to decide
		// whether FXAA should act as a fallback.
		bool smaa = false;
		foreach (SMAA s in GetComponents<SMAA>()) {
			smaa = true;
			s.enabled = mode == AntialiasingMode.SMAA;
		}
		PostProcessingBehaviour[] pps = GetComponents<PostProcessingBehaviour>();
		Antialiasing[] standardFxaa = GetComponents<Antialiasing>();
		// standard fxaa doesnt work well with VR, so we will use PPs
		if (__vrMgr != null && __vrMgr.vrActive) {
			foreach (Antialiasing aa in standardFxaa) {
				aa.enabled = false;
			}
			SetFXAA(pps, smaa, mode);
		} else {
			foreach (PostProcessingBehaviour pp in pps) {
				pp.enabled = false;
			}
			SetFXAA(standardFxaa, smaa, mode);
		}
	}

	/// <summary>
	/// With an SMAA component present, FXAA runs only in FXAA mode. Without one, any mode except
	/// OFF enables FXAA, so choosing SMAA with no SMAA component still gives FXAA.
	/// </summary>
	private void SetFXAA(Behaviour[] effects, bool smaa, AntialiasingMode mode) {
		// only enable FXAA if they are using one or none of the aa options
		foreach (Behaviour pp in effects) {
			if (smaa) {
				pp.enabled = mode == AntialiasingMode.FXAA;
			} else {
				pp.enabled = mode != AntialiasingMode.OFF;
			}
		}
	}
}
