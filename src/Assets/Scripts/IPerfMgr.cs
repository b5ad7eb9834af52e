/*
 * Graphics settings contract: read-write properties for resolution, antialiasing, lighting, bloom,
 * field of view and VR scale, plus ApplyAll and a resolution-change signal.
 */
using UnityEngine;
using strange.extensions.signal.impl;


public interface IPerfMgr {
	bool aaSupported { get; }
	VolumetricMode volumetricLights { get; set; }
	AntialiasingMode antialiasing { get ; set ; }
	MSAAMode guiAntialiasing { get ; set ; }
	Resolution resolution { get ; set ; }
	/// <summary>
	/// resolutions has only a getter, while resolution can be set.
	/// </summary>
	Resolution[]  resolutions { get; }
	bool fullscreen { get ; set ; }
	bool vsync { get ; set ; }
	int lights { get ; set ; }
	float drawDistance { get ; set ; }
	bool bloom { get ; set ; }	
	bool vertexLit { get ; set ; }
	float fov { get; set; }
	float vrRenderScale { get; set; }
	LightMode lightMode { get; set; }
	BloomMode bloomMode { get; set; }
	Signal<Resolution, bool> onChangeRes { get; }
	void ApplyAll ();
}
