/*
 * Image effect that blends up to four mood lookup textures over the camera image. AddMood returns
 * MoodInstance handles. A handle's setters add it to the instances list once it has both a mood
 * and a positive intensity, remove it when either is lost, and mark the machine dirty. Before each
 * render, a dirty machine sorts by depth and copies the first instances into active slots. Each
 * slot's textures, keyword and intensity then go to the material, and the blit uses a pass chosen
 * by the active count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Camera)), AddComponentMenu("Image Effects/Mood Machine")]
public class MoodMachine : MonoBehaviour
{
    /// <summary>
    /// Intensities go to the shader as a single Vector4, and names are generated only for indices 0
    /// to 3.
    /// </summary>
    private const uint MAX_INSTANCES = 4; //number of total lut parameters in shader
	public Shader moodMachineShader;

	public int lutResolution 
	{
		get 
		{
			return _lutResolution;
		}
		
		set 
		{
			_lutResolution = value;
            // LookupTexture.resolution is static, so this value is shared by every machine and
            // every bake.
            LookupTexture.resolution = value;
        }
	}

	public int moodCountLimit
	{
	    get { return _moodCountLimit; }
	    set
	    {
	        if (value != _moodCountLimit)
	            dirty = true;
	        _moodCountLimit = value;
	    }
	}

	[Serializable]
	public class MoodInstance
	{
		[SerializeField]
		private MoodMachine mmRef;
		[SerializeField]
		private Mood _mood;
		public Mood mood
		{
			get { return _mood; }
			set
			{
			    if (value == null)
			    {
			        if (inList)
			        {
			            mmRef.instances.Remove(this);
			            mmRef.dirty = true;
			            inList = false;
			        }
			    }
				else
				{
				    // An add also needs a positive intensity, so for AddMood the add happens in
				    // the intensity setter.
				    if (!inList && intensity > 0)  
				    {
				        mmRef.instances.Add(this);
                        mmRef.dirty = true;
                        inList = true;
				    }
				}

                _mood = value;
			}
		}
		[SerializeField]
		private float _intensity;
		public float intensity
		{
			get {return _intensity; }
			set 
			{
                // Zero or negative intensity takes the instance off the list but keeps its mood,
                // so raising the intensity later adds it back.
                if (value <= 0)
                {
                    if (inList)
                    {
                        mmRef.instances.Remove(this);
                        mmRef.dirty = true;
                        inList = false;
                    }
                }
                
				else
				{
                    if (!inList && mood != null)
                    {
                        mmRef.instances.Add(this);
                        mmRef.dirty = true;
                        inList = true;
                    }
				}

			    _intensity = value;
			}
		}
		[SerializeField]
		private int _depth;
		public int depth
		{
			get { return _depth; }
			set 
			{
				if (value != _depth)
				{
					mmRef.dirty = true;
				}
				
				_depth = value;
			}
		}

	    /// <summary>
	    /// This field is not serialized, so it is false after loading, and ProcessDeserialized
	    /// relies on that.
	    /// </summary>
	    private bool inList;

	    /// <summary>
	    /// Serialized fields are restored without running the setters, so a loaded instance is
	    /// queued here and listed later by ProcessDeserialized.
	    /// </summary>
	    private MoodInstance() { deserialized.Add(this); }
        public MoodInstance(MoodMachine mmRef)
        {
            if (mmRef == null)
                Debug.LogError("Provided MoodMachine cannot be null.");
            this.mmRef = mmRef;
        }

        public static readonly MoodInstanceComparer comparer = new MoodInstanceComparer();
        private static List<MoodInstance> deserialized = new List<MoodInstance>();

        public class MoodInstanceComparer : IComparer<MoodInstance>
        {
            /// <summary>
            /// Lower depth sorts first and wins a slot when moods are clipped. Equal depths compare
            /// as 0, and List.Sort is not stable, so their order can change between sorts.
            /// </summary>
            public int Compare(MoodInstance x, MoodInstance y)
            {
                if (x._depth < y._depth)
                    return -1;
                if (x._depth == y._depth)
                    return 0;
                return 1;
            }
        }

        public void Destroy()
	    {
            mmRef.instances.Remove(this);
            mmRef.dirty = true;
	        inList = false;
	    }

	    public static void ProcessDeserialized()
	    {
            // The queue is static, so any machine's OnEnable lists the loaded instances of every
            // machine and then empties the queue.
            foreach (var mi in deserialized)
	        {
	            if (mi.intensity > 0 && mi.mood != null && !mi.inList)
	            {
                    mi.mmRef.instances.Add(mi);
                    mi.mmRef.dirty = true;
	                mi.inList = true;
	            }
	        }
            deserialized.Clear();
	    }
	}

	public List<MoodInstance> globalMoods = new List<MoodInstance>();
	private List<MoodInstance> instances = new List<MoodInstance>();
	private MoodInstance[] activeInstances = new MoodInstance[MAX_INSTANCES];
	[SerializeField]
	private int _lutResolution = 16;
    [SerializeField]
	private int _moodCountLimit = 4;

	private int activeInstanceCount;
	private bool dirty;
	private Material moodMachineMaterial;

	public MoodInstance AddMood(Mood mood = null, float intensity = 0,
		                      int depth = 0)
	{
	    // Initializer order matters: mood is set while intensity is still 0, so nothing is listed
	    // until a positive intensity is assigned. A non-zero depth then marks the machine dirty.
	    return new MoodInstance(this) {mood = mood, intensity = intensity, depth = depth};
	}

	private float[] _shaderVals = new float[MAX_INSTANCES];
    // if we set a tighter auto-generated list, we have to update these as well. should be sync'd
    // with shader file - which has a slightly weird hacky static loading process as well
    private static string[] _shaderKeys = new string[MAX_INSTANCES];
    private static string[] __shaderKeysOn;
    private static string[] __shaderKeysOff;
    private static string[] __shaderKeysTex;
    private static string[] __shaderKeysMask;

    /// <summary>
    /// Names are built on first use; index 2, for example, gives LUT_2_MASK_ON, LUT_2_MASK_OFF,
    /// _LUTTexture2 and _LUTMask2.
    /// </summary>
    private static string[] _shaderKeysOn
    {
        get
        {
            if (__shaderKeysOn == null)
            {
                __shaderKeysOn = new string[MAX_INSTANCES];
                for (int i = 0; i < MAX_INSTANCES; ++i)
                {
                    __shaderKeysOn[i] = string.Format("LUT_{0}_MASK_ON", i.ToString());
                }
            }
            return __shaderKeysOn;
        }
    }

    private static string[] _shaderKeysOff
    {
        get
        {
            if (__shaderKeysOff == null)
            {
                __shaderKeysOff = new string[MAX_INSTANCES];
                for (int i = 0; i < MAX_INSTANCES; ++i)
                {
                    __shaderKeysOff[i] = string.Format("LUT_{0}_MASK_OFF", i.ToString());
                }
            }
            return __shaderKeysOff;
        }
    }

    private static string[] _shaderKeysTex
    {
        get
        {
            if (__shaderKeysTex == null)
            {
                __shaderKeysTex = new string[MAX_INSTANCES];
                for (int i = 0; i < MAX_INSTANCES; ++i)
                {
                    __shaderKeysTex[i] = string.Format("_LUTTexture{0}", i.ToString());
                }
            }
            return __shaderKeysTex;
        }
    }

    private static string[] _shaderKeysMask
    {
        get
        {
            if (__shaderKeysMask == null)
            {
                __shaderKeysMask = new string[MAX_INSTANCES];
                for (int i = 0; i < MAX_INSTANCES; ++i)
                {
                    __shaderKeysMask[i] = string.Format("_LUTMask{0}", i.ToString());
                }
            }
            return __shaderKeysMask;
        }
    }

    private void OnEnable()
	{
	    MoodInstance.ProcessDeserialized();
        LookupTexture.resolution = lutResolution;
	}

	private void OnDisable()
	{
	    HistoGen.Dispose();
	}

	[ImageEffectTransformsToLDR]
	private void OnRenderImage(RenderTexture source, RenderTexture target)
	{
		if (CheckResources())
		{
			SetShaderParameters();
			// One active mood uses pass 0 and four use pass 3. With none active, the image is
			// copied unchanged.
			if (activeInstanceCount > 0)
				Graphics.Blit(source, target, moodMachineMaterial, activeInstanceCount - 1);
			else
				Graphics.Blit(source, target);
		}
		else
		{
			Graphics.Blit(source, target);
		}
	}

	private bool CheckResources()
	{
		if (moodMachineShader == null)
		{
			Debug.LogWarning("MoodMachine shader not set!");
			// A disabled component gets no further OnRenderImage calls.
			enabled = false;
			return false;
		}

		if (!moodMachineShader.isSupported || !SystemInfo.supportsImageEffects || !SystemInfo.supports3DTextures)
		{
			Debug.LogWarning("MoodMachine is not supported on this platform :(");
			enabled = false;
			return false;
		}

		if (moodMachineMaterial == null)
		{
			moodMachineMaterial = new Material(moodMachineShader);
			moodMachineMaterial.hideFlags = HideFlags.HideAndDontSave;
		}

		return true;
	}

	private void SetShaderParameters()
	{
		if (dirty) UpdateActiveInstances();

		for (int i = 0; i < activeInstanceCount; ++i)
		{
			MoodInstance instance = activeInstances[i];

			moodMachineMaterial.SetTexture(_shaderKeysTex[i], instance.mood.lut);

		    if (instance.mood.mask != null)
		    {
		        moodMachineMaterial.SetTexture(_shaderKeysMask[i], instance.mood.mask);
		        // Each slot chooses the mask-on or mask-off keyword, and the whole array replaces
		        // the material's keywords below.
		        _shaderKeys[i] =  _shaderKeysOn[i];
            }
		    else
		    {
		        _shaderKeys[i] = _shaderKeysOff[i];
            }

			_shaderVals[i] = instance.intensity;
		}

		LookupTexture.SetShaderProperties(moodMachineMaterial);
		moodMachineMaterial.SetVector("_LUTIntensities", new Vector4(_shaderVals[0], _shaderVals[1], _shaderVals[2], _shaderVals[3]));
        moodMachineMaterial.shaderKeywords = _shaderKeys;		// to activate masks in the shader
	}

	private void UpdateActiveInstances()
	{
		for (int i = 0; i < activeInstanceCount; ++i)
			activeInstances[i] = null;

        // sort
        instances.Sort(MoodInstance.comparer);

		if (instances.Count > moodCountLimit)
			Debug.Log("MoodMachine: There are too many moods active at the same time. Some of them will be clipped.");

        // The count is capped by the list size, the user limit and the four slots, so six moods
        // with a limit of 8 still give 4.
        activeInstanceCount = Mathf.Min(instances.Count, Mathf.Min(moodCountLimit, (int)MAX_INSTANCES));
        for (int i = 0; i < activeInstanceCount; ++i)
		    activeInstances[i] = instances[i];

		dirty = false;
	}

	public void RemoveMood(MoodInstance mi)
	{
		if (instances.Contains(mi))
		{
			mi.Destroy();
		}
	}

	// use with caution - effects other scripts that use a moodinstance got from this machine
	public void ClearMoods()
	{
	    // Cleared instances keep inList set to true, so later mood or positive intensity sets will
	    // not list them again until intensity is first set to zero or below.
	    instances.Clear();
	    dirty = true;
	}
}
