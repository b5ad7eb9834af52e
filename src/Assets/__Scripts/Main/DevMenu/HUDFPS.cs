using UnityEngine;
using UnityEngine.UI;

// Frames-per-second readout on the HUD (toggled from the dev menu), averaged over updateInterval seconds.
public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;
    float _elapsed;
    int _frames;
    Text _text;

    void Start()
    {
        _text = GetComponent<Text>();
    }

    void Update()
    {
        _elapsed += Time.unscaledDeltaTime;
        _frames++;
        if (_elapsed < updateInterval) return;
        if (_text != null) _text.text = (_frames / _elapsed).ToString("F1") + " FPS";
        _elapsed = 0f;
        _frames = 0;
    }
}
