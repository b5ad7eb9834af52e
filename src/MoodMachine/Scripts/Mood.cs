using UnityEngine;

// A colour grade for MoodMachine: saturation, tint and brightness applied to a colour; its 3D lookup texture is
// baked from ApplyMood on first use. An optional mask limits where the grade shows.
public class Mood : ScriptableObject
{
    public float saturation = 1f;
    public Color tint = Color.black;
    public float tintIntensity;
    public float brightness;
    public Texture mask;

    private Texture3D _lut;
    public Texture3D lut
    {
        get
        {
            if (_lut == null)
            {
                _lut = LookupTexture.BakeMood(this);
            }
            return _lut;
        }
    }

    public MMColor ApplyMood(MMColor color)
    {
        return color.Copy().SaturateSafe(saturation).Tint(new MMColor(tint), tintIntensity).Offset(brightness).Clip();
    }
}
