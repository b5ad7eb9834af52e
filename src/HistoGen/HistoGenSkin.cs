/*
 * Holds the sizes, colours and optional bar texture for drawing a histogram, and pushes them into
 * a material. The presets build on one another by copying: rgbThreeChannel is the base,
 * bwOneChannelLight edits a copy of it, bwOneChannelDark edits a copy of that, and qualifierDark
 * edits a copy of the dark one. A change to a base preset therefore reaches every preset built on
 * it. Because the type is a struct, each getter returns a new value, so edits to the result never
 * alter the presets.
 */
using UnityEngine;

public struct HistoGenSkin
{
	public float bottomPadding;
	public float clipBarWidth;
	public float medianBarWidth; // set to -1 to disable
	
	public Color bgColor;
	public Color clipBgColor;
	public Color rangeBgColor;
	public Color hlinesColor;
	public Color vlinesColor;
	
	/// <summary>
	/// barColor is used for every single-channel view. barColor1 to barColor3 are used only for the
	/// three bars of the RGB view.
	/// </summary>
	public Color barColor;
	public Color barColor1;
	public Color barColor2;
	public Color barColor3;
	
	public Color rangeColor;
	public Color rangeColor1;
	public Color rangeColor2;
	public Color rangeColor3;
	public Color medianColor;
	/// <summary>
	/// Every preset here leaves barTexture null.
	/// </summary>
	public Texture2D barTexture;
	public float barTexAlpha;

	public static HistoGenSkin rgbThreeChannel
	{
		get
		{
            HistoGenSkin skin = new HistoGenSkin();

			skin.bottomPadding = 10;
			skin.clipBarWidth = 10;
			skin.medianBarWidth = 0.8f;
			
			skin.bgColor =			new Color(0.15f, 0.15f, 0.15f);
			skin.clipBgColor =		new Color(0.2f, 0.2f, 0.2f);
			skin.rangeBgColor =		new Color(0.2f, 0.2f, 0.2f);
			skin.hlinesColor =		new Color(0.2f, 0.2f, 0.2f);
			skin.vlinesColor =		Color.black;
			
			skin.barColor =			Color.black;
			skin.barColor1 =		new Color(0.8f, 0, 0);
			skin.barColor2 =		new Color(0, 0.8f, 0);
			skin.barColor3 =		new Color(0, 0, 0.8f);
			
			skin.rangeColor =		Color.black;
			skin.rangeColor1 =		new Color(0.7f, 0, 0);
			skin.rangeColor2 =		new Color(0, 0.55f, 0);
			skin.rangeColor3 =		new Color(0, 0, 1);
			
			skin.medianColor =		new Color(0.8f, 0.8f, 0.8f);

			// This alpha stays zero in the light and dark presets copied from this one. Only
			// qualifierDark raises it, to 0.75.
			skin.barTexAlpha = 0f;

			return skin;
		}
	}
	
	public static HistoGenSkin bwOneChannelLight
	{
		get
		{
		    HistoGenSkin skin = rgbThreeChannel;
			
			skin.bottomPadding = 0;
			skin.clipBarWidth = 0;
			
			// With clipBarWidth at zero and the clip background equal to the main background, no
			// separate clip area shows in colour.
			skin.clipBgColor =	    skin.bgColor;
			skin.hlinesColor =		new Color(0.3f, 0.3f, 0.3f);
			skin.vlinesColor =		new Color(0.3f, 0.3f, 0.3f);
			
			skin.barColor =			new Color(0.8f, 0.8f, 0.8f);
			
			return skin;
		}
	}
	
	public static HistoGenSkin bwOneChannelDark
	{
		get
		{
		    HistoGenSkin skin = bwOneChannelLight;
			
			skin.hlinesColor =		new Color(0.2f, 0.2f, 0.2f);
			skin.vlinesColor =		new Color(0.2f, 0.2f, 0.2f);
			
			skin.barColor =			new Color(0.3f, 0.3f, 0.3f);
			
			return skin;
		}
	}

	public static HistoGenSkin qualifierDark
	{
		get
		{
		    HistoGenSkin skin = bwOneChannelDark;

			skin.bottomPadding = 10;
			skin.rangeBgColor =		new Color(0.3f, 0.3f, 0.3f);
			skin.medianBarWidth = -1;
			
			skin.barTexAlpha = 0.75f;
			return skin;
		}
	}

	/// <summary>
	/// Turns every bar, range and median colour black while keeping the backgrounds and lines. It
	/// changes this value and also returns a copy, so a stored skin changes as well.
	/// </summary>
	public HistoGenSkin BackgroundOnly()
	{
		barColor = barColor1 = barColor2 = barColor3 = Color.black;
		rangeColor = rangeColor1 = rangeColor2 = rangeColor3 = Color.black;
		medianColor = Color.black;
		return this;
	}

	public void Apply(Material mat, HistoGenChannel channel)
	{
		mat.SetFloat("_BottomPadding", bottomPadding);
		mat.SetFloat("_ClipBarWidth", clipBarWidth);
		mat.SetFloat("_MedianBarWidth", medianBarWidth);
		
		mat.SetColor("_BgColor", bgColor);
		mat.SetColor("_ClipBgColor", clipBgColor);
		mat.SetColor("_RangeBgColor", rangeBgColor);
		mat.SetColor("_HLinesColor", hlinesColor);
		mat.SetColor("_VLinesColor", vlinesColor);
		
		if (channel == HistoGenChannel.RGB)
		{
			mat.SetColor("_BarColor1", barColor1);
			mat.SetColor("_BarColor2", barColor2);
			mat.SetColor("_BarColor3", barColor3);
			
			mat.SetColor("_RangeColor1", rangeColor1);
			mat.SetColor("_RangeColor2", rangeColor2);
			mat.SetColor("_RangeColor3", rangeColor3);
		}
		else
		{
			// A single-channel view lights one slot and blacks out the other two. Red and Hue use
			// slot 1, Green and Saturation use slot 2, Blue and Luma use slot 3. Example:
			// Saturation sets _BarColor2 to barColor and sets _BarColor1 and _BarColor3 to black.
			mat.SetColor("_BarColor1", (channel == HistoGenChannel.Red || channel == HistoGenChannel.Hue) ? barColor : Color.black);
			mat.SetColor("_BarColor2", channel == HistoGenChannel.Green || channel == HistoGenChannel.Saturation ? barColor : Color.black);
			mat.SetColor("_BarColor3", channel == HistoGenChannel.Blue || channel == HistoGenChannel.Luma ? barColor : Color.black);
			
			mat.SetColor("_RangeColor1", (channel == HistoGenChannel.Red || channel == HistoGenChannel.Hue) ? rangeColor : Color.black);
			mat.SetColor("_RangeColor2", channel == HistoGenChannel.Green || channel == HistoGenChannel.Saturation ? rangeColor : Color.black);
			mat.SetColor("_RangeColor3", channel == HistoGenChannel.Blue || channel == HistoGenChannel.Luma ? rangeColor : Color.black);
		}
		mat.SetColor("_MedianColor", medianColor);

		mat.SetTexture("_BarTexture", barTexture);
		mat.SetFloat("_BarTexAlpha", barTexAlpha);
	}
}
