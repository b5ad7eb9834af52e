/*
 * Colour arithmetic on mutable RGB floats, built around Rec.601 luma. MMColor methods change the
 * colour in place and return it, so calls can chain, and many accept a precomputed luma or
 * saturation to skip recomputing it. MMChroma turns a colour into an angle and a length in the
 * colour-difference plane, and can write it back into an MMColor at any chosen luma.
 */
using System;
using UnityEngine;

public struct MMChroma
{
	public float hue;
	public float vectorLength;

	public float normalizedHue { get { return (hue/Mathf.PI)*0.5f + 0.5f; } set { hue = (value - 0.5f)*Mathf.PI*2; } }

	public MMChroma(MMColor color)
	{
		// These are the Rec.601 YUV colour-difference weights: i is the U axis and q is the V
		// axis.
		float i = -color.r*0.14713f - color.g*0.28886f + color.b*0.436f;
		float q = color.r*0.615f - color.g*0.51499f - color.b*0.10001f;

		// Hue lies in the range -π..π. normalizedHue maps -π to 0 and 0 to 0.5.
		hue = Mathf.Atan2(i,q);
		vectorLength = Mathf.Sqrt(i*i + q*q);
	}

	/// <summary>
	/// Applies the inverse YUV transform and writes the result into the given MMColor. Because
	/// MMColor is a class, the caller sees the change.
	/// </summary>
	public void ToRGB(float toY, MMColor color)
	{
		float i = Mathf.Sin(hue)*vectorLength;
		float q = Mathf.Cos(hue)*vectorLength;

		color.r = toY + q*1.13983f;
		color.g = toY - i*0.39465f - q*0.58060f;
		color.b = toY + i*2.03211f;
	}
}

// An attempt at some serious color manipulation, everything revolves around Y (luminance in Rec601 colorspace)
[Serializable]
public class MMColor
{
	private static float _lumaRec601R = 0.299f;
	private static float _lumaRec601G = 0.587f;
	private static float _lumaRec601B = 0.114f;

    public float r;
    public float g;
    public float b;

	public MMColor() : this(0f, 0f, 0f) {}
	public MMColor(float y) : this(y, y, y) {}
	public MMColor(Color col) : this(col.r, col.g, col.b) {}
	public MMColor(MMColor col) : this(col.r, col.g, col.b) {}

	public MMColor(float r, float g, float b)
	{
		this.r = r;
		this.g = g;
		this.b = b;
	}

	public bool Equals(MMColor other)
	{
		// Compares within a tolerance of 1e-5 per channel. This overload takes an MMColor and is
		// not object.Equals.
		return Math.Abs(r - other.r) < 1e-5f && Math.Abs(g - other.g) < 1e-5f && Math.Abs(b - other.b) < 1e-5f;
	}

	public override string ToString()
	{
		return "MMColor(" + r + ", " + g + ", " + b + ")";
	}

	public float GetLuma()
	{
		// Probably should be out of here...
		return _lumaRec601R*r + _lumaRec601G*g + _lumaRec601B*b;
	}

	public MMColor SetLuma(float y)
	{
		return SetLuma(y, GetLuma());
	}
	
	public MMColor SetLuma(float toY, float fromY)
	{
		// Scaling by toY/fromY keeps the channel ratios, so (0.5,0.5,0.5) with toY 0.25 is scaled
		// by 0.5. Black cannot be scaled, so it becomes a grey of value toY.
		if (fromY == 0f)
		{
			r = g = b = toY;
		}
		else
		{
			float scale = toY/fromY;
			r *= scale;
			g *= scale;
			b *= scale;
		}
		
		return this;
	}

	public MMColor Scale(float f)
	{
		r *= f;
		g *= f;
		b *= f;
		return this;
	}

	public MMColor Offset(float f)
	{
		r += f;
		g += f;
		b += f;
		return this;
	}

	public MMColor Tint(MMColor other, float intensity)
	{
		r += other.r*intensity;
		g += other.g*intensity;
		b += other.b*intensity;
		return this;
	}

	public float GetSaturation()
	{
		return GetSaturation(GetLuma());
	}

	public float GetSaturation(float fromY)
	{
		if (fromY == 0f) return 0f;
		float minRGB = Min(Min(r, g), b);
		// Grey gives 0, and any colour with a zero channel gives 1; for example, pure red has luma
		// 0.299 and a minimum of 0.
		return 1 - minRGB/fromY;
	}

	public MMColor SetSaturation(float toS)
	{
		return SetSaturation(toS, GetLuma(), GetSaturation());
	}
	
	public MMColor SetSaturation(float toS, float fromY)
	{
		return SetSaturation(toS, fromY, GetSaturation(fromY));
	}

	public MMColor SetSaturation(float toS, float fromY, float fromS)
	{
		// A source saturation of 0 gives a scale of 0, which turns the colour into flat grey
		// instead of dividing by zero.
		float scale = fromS == 0 ? 0 : toS/fromS;
		return Saturate(scale, fromY);
	}

	public MMColor Saturate(float sat)
	{
		return Saturate(sat, GetLuma());
	}

	public MMColor Saturate(float sat, float fromY)
	{
		// Blends each channel with a grey of value fromY: sat 0 gives that grey, 1 leaves the
		// colour unchanged, and values above 1 push it further away. Because the luma weights sum
		// to 1, luma is kept.
		float i = fromY*(1-sat);
		r = i + r*sat;
		g = i + g*sat;
		b = i + b*sat;
		return this;
	}

	public MMColor SaturateSafe(float sat)
	{
		return SaturateSafe(sat, GetLuma());
	}
	
	public MMColor SaturateSafe(float sat, float fromY)
	{
		float satFull = GetSaturation(fromY);
		SetSaturation(Clamp01(satFull*sat), fromY, satFull);
		return this;
	}

	public MMChroma GetChroma()
	{
		return new MMChroma(this);
	}

	public MMColor SetChroma(MMChroma chroma)
	{
		return SetChroma(chroma, GetLuma());
	}

	public MMColor SetChroma(MMChroma chroma, float toY)
	{
		chroma.ToRGB(toY, this);
		return this;
	}

	public MMColor Clip()
	{
		r = Clamp01(r);
		g = Clamp01(g);
		b = Clamp01(b);
		return this;
	}

	public MMColor ClipButKeepSaturation()
	{
		// Dividing by the largest channel brings it to 1 while keeping the channel ratios.
		// Negative channels are then cut to 0.
		float highest = Max(b, Max(r, g));
		if (highest > 1)
		{
			r /= highest;
			g /= highest;
			b /= highest;
		}
		
		r = Clamp0(r);
		g = Clamp0(g);
		b = Clamp0(b);
		return this;
	}

	public MMColor ClipButKeepLuma()
	{
		return ClipButKeepLuma(GetLuma());
	}

	public MMColor ClipButKeepLuma(float fromY)
	{
		if (fromY >= 1)
		{
			r = 1;
			g = 1;
			b = 1;
			return this;
		}
		
		if (fromY <= 0)
		{
			r = 0;
			g = 0;
			b = 0;
			return this;
		}
		
		float highest = Max(b, Max(r, g));
		if (highest > 1)
		{
			r /= highest;
			g /= highest;
			b /= highest;

			float luma = GetLuma();
			// Scaling down lowered the luma, and blending toward white by this fraction restores
			// it. Example: (1.5,0.5,0) has luma 0.742 and scales to (1,0.333,0) with luma 0.495. A
			// fraction of about 0.489 then gives (1,0.660,0.489), whose luma is 0.742 again.
			float addbrightness = (fromY - luma)/(1 - luma);
			r += (1 - r)*addbrightness;
			g += (1 - g)*addbrightness;
			b += (1 - b)*addbrightness;
		}

		return Clip();
	}

    public MMColor MixWith(MMColor other, float intensity)
    {
		float invIntensity = 1-intensity;
		r = r*invIntensity + other.r*intensity;
		g = g*invIntensity + other.g*intensity;
		b = b*invIntensity + other.b*intensity;
		return this;
    }

    public Color ToColor()
    {
        return new Color(r, g, b);
    }

    public MMColor FromColor(Color col)
    {
        r = col.r;
        g = col.g;
        b = col.b;
        return this;
    }

    public MMColor Copy()
    {
		return new MMColor(this);
    }

	public MMColor CopyFrom(MMColor other)
	{
		r = other.r;
		g = other.g;
		b = other.b;
		return this;
	}

	private static float Clamp01(float x)
	{
		if (x > 1) return 1;
		if (x < 0) return 0;
		return x;
	}

	private static float Clamp0(float x)
	{
		return x < 0 ? 0.0f : x;
	}

	private static float Clamp1(float x)
	{
		return x > 1 ? 1.0f : x;
	}

	private static float Min(float x, float y)
	{
		return x < y ? x : y;
	}

	private static float Max(float x, float y)
	{
		return x >= y ? x : y;
	}

	private static float Abs(float x)
	{
		return x < 0 ? -x : x;
	}
}
