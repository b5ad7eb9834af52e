/*
 * Update makes the hit intensity decay toward zero at _decay per second, but intensityOffset is
 * added only at render time, so the offset never decays. Their sum, clamped to 0..1, becomes the
 * shader's _Blend, and at zero the frame is copied through unchanged.
 */
using UnityEngine;

// Screen-noise camera effect ("Hidden/ScreenJam"): hits add intensity that fades away; low health sets a lasting offset.
public class ScreenJam : MonoBehaviour
{
    [SerializeField]
    Texture2D _overlay;
    [SerializeField, Tooltip("Intensity lost per second")]
    float _decay = 1f;

    float _intensity;
    Material _mt;

    public float intensityOffset { get; set; }

    public void AddIntensity(float amount)
    {
        // For example, at 0.7 adding 0.5 caps at 1, and a negative amount can lower the intensity
        // but never below 0.
        _intensity = Mathf.Clamp01(_intensity + amount);
    }

    void Awake()
    {
        _mt = new Material(Shader.Find("Hidden/ScreenJam"));
        _mt.SetTexture("_Overlay", _overlay);
    }

    void Update()
    {
        _intensity = Mathf.MoveTowards(_intensity, 0f, _decay * Time.deltaTime);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        float blend = Mathf.Clamp01(_intensity + intensityOffset);
        if (blend <= 0f)
        {
            Graphics.Blit(src, dest);
            return;
        }
        _mt.SetFloat("_Blend", blend);
        _mt.SetTexture("_MainTex", src);
        Graphics.Blit(src, dest, _mt);
    }
}
