/*
 * Switches a camera's bloom between two effects and tunes them for stereo or mono view. The
 * injected bloom-mode setting picks which effect is enabled, and OnSwitchVR sets the intensities
 * of whichever effects are present. Both components are looked up lazily on first use, so either
 * path works whatever order it is called in.
 */
using UnityEngine;

[RequireComponent(typeof(SENaturalBloomAndDirtyLens))]
public class BloomSettingsOnVR : ActionOnSwitchVR
{
	[Header("SENBDL")]
	[SerializeField] private float _stereoBloom = 0.25f;
	[SerializeField] private float _monoBloom = 0.03f;
	[SerializeField] private float _monoDirt = 0.5f;
	[Header("Amplify")]
	[SerializeField] private float _stereoBloomLQ = 0.3f;
	[SerializeField] private float _monoBloomLQ = 0.5f;

	private ISetting<BloomMode> __bloomSetting;
	[Inject(SPerf.eBLOOM_MODE)]
	public ISetting<BloomMode> _bloomSetting
	{private get { return __bloomSetting; }
	 // Injection registers for later mode changes and applies the current mode at once, so the
	 // right effect is on without waiting for a change.
	 set	{  __bloomSetting = value;
			__bloomSetting.onChange.AddListener(OnSwitchMode);
			OnSwitchMode(__bloomSetting.val);
			}}

    SENaturalBloomAndDirtyLens _bloomHigh;
    AmplifyBloom.AmplifyBloomEffect _bloomLow;

    SENaturalBloomAndDirtyLens bloomHigh
    {
        get {
            if (_bloomHigh == null)
                _bloomHigh = GetComponent<SENaturalBloomAndDirtyLens>();
            return _bloomHigh;
        }
    }

    AmplifyBloom.AmplifyBloomEffect bloomLow
    {
        get {
            if (_bloomLow == null)
                _bloomLow = GetComponent<AmplifyBloom.AmplifyBloomEffect>();
            return _bloomLow;
        }
    }

	protected override void Awake()
	{
		// Takes the mono values from the component as set up, replacing the serialized defaults,
		// and does so before base.Awake runs.
		_monoBloom = bloomHigh.bloomIntensity;
		_monoDirt = bloomHigh.lensDirtIntensity;

		base.Awake();
	}

	protected override void OnSwitchVR(bool stereo)
	{
		if (bloomLow != null)
			bloomLow.OverallIntensity = stereo ? _stereoBloomLQ : _monoBloomLQ;

		if (bloomHigh != null) 
		{
			// Stereo turns lens dirt fully off rather than scaling it.
			bloomHigh.lensDirtIntensity = stereo ? 0 : _monoDirt;
			bloomHigh.bloomIntensity = stereo ? _stereoBloom : _monoBloom;
		}
	}

	private void OnSwitchMode(BloomMode mode)
	{
		if (bloomLow == null || bloomHigh == null)
			return;

		// Only HIGH selects the natural bloom; every other mode enables the Amplify effect, so
		// exactly one of the two is on.
		bool high = mode == BloomMode.HIGH;

		bloomHigh.enabled = high;
		bloomLow.enabled = !high;
	}
}
