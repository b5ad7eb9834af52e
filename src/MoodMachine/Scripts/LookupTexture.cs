/*
 * Bakes a mood into a 3D lookup texture by passing each point of an identity RGB cube through the
 * mood's ApplyMood. The cube and the output array are cached and rebuilt only when the shared
 * resolution changes.
 */
using UnityEngine;

public static class LookupTexture
{
	public static int resolution = 32;
	private static Color[] identityArray;
	private static Color[] textureArray;
	private static int length { get { return resolution*resolution*resolution; } }

	public static Texture3D BakeMood(Mood mood, Texture3D texture = null)
	{
		CheckResources(texture);

		// Reallocate texture if needed
		if (texture != null && texture.width*texture.height*texture.depth != length)
		{
			Object.DestroyImmediate(texture);
			texture = null;
		}
		
		if (texture == null)
		{
			texture = new Texture3D(resolution, resolution, resolution, TextureFormat.RGB24, false);
			texture.wrapMode = TextureWrapMode.Clamp;
		}

		MMColor mmColor = new MMColor();
		for (int i = 0; i < textureArray.Length; ++i)
		{
			mmColor.FromColor(identityArray[i]);
			textureArray[i] = mood.ApplyMood(mmColor).ToColor();
		}

		texture.SetPixels(textureArray);
		texture.Apply();
		return texture;
	}

	private static void CheckResources(Texture3D texture)
	{
		if (textureArray == null || textureArray.Length != length)
			textureArray = new Color[length];

		if (identityArray == null || identityArray.Length != length)
		{
			identityArray = new Color[length];
				
			int layerResolution = resolution;
			// A spacing of 1/(N-1) puts both ends exactly on 0 and 1: with N = 32, r = 31 gives
			// 31/31 = 1.
			float scale = 1f / (layerResolution - 1);
			for (int b = 0; b < layerResolution; ++b)
			{
				for (int g = 0; g < layerResolution; ++g)
				{
					for (int r = 0; r < layerResolution; ++r)
					{
						// Red varies fastest, then green, then blue, which is the x, y, z order
						// that SetPixels uses for a Texture3D.
						identityArray[r + g*layerResolution + b*layerResolution*layerResolution] =
							new Color(r*scale, g*scale, b*scale);
					}
				}
			}
		}
	}

	public static void SetShaderProperties(Material mat)
	{
		// Maps inputs 0..1 onto texel centres. With a resolution of 32, the scale is 0.96875 and
		// the offset is 0.015625, so input 0 lands at 0.5/32 and input 1 at 31.5/32.
		mat.SetFloat("_LUTScale", (resolution - 1f) / resolution);
		mat.SetFloat("_LUTOffset", 0.5f / resolution);
	}
}
