/*
 * Holds graphics settings with desktop defaults. The resolution starts as the screen's current
 * resolution, and the VR constructor lowers quality for VR.
 */
using UnityEngine;

public class PerfData
{
	public Resolution resolution;
	public bool vertexLit;
	public VolumetricMode volumetrics = VolumetricMode.DYNAMIC;
	public AntialiasingMode antialiasing = AntialiasingMode.SMAA;
	public MSAAMode guiAntialiasing = MSAAMode.X8;
	public bool fullscreen = true;
	public bool vsync = true;
	public int lights = 20;
	public LightMode lightMode = LightMode.FULL;
	public float drawDistance = 300;
	public bool bloom = true;
	public float fov = 80;
	public float vrRenderScale = 1.0f;
	public BloomMode bloomMode = BloomMode.HIGH;

	public PerfData()
	{
		resolution = Screen.currentResolution;
	}

	public PerfData(bool vr) : this()
	{
		if(vr)
		{
			SetVrDefaults();
		}
	}

	/// <summary>
	/// Resolution is a struct field, so its width and height change in place. Fullscreen stays
	/// true, GUI MSAA goes to X1, and post AA and volumetrics are turned OFF.
	/// </summary>
	public void SetVrDefaults()
	{
		resolution.height = 480;
		resolution.width = 640;
		drawDistance = 200;
		lightMode = LightMode.LOW;
		fullscreen = true;
		guiAntialiasing = MSAAMode.X1;
		antialiasing = AntialiasingMode.OFF;
		volumetrics = VolumetricMode.OFF;
		bloomMode = BloomMode.LOW;
	}

}
