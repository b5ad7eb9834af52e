/*
 * Shows progress by stretching the fill image horizontally from the width it had at Awake. When
 * val equals max, the fill is back at that width, and when max is zero or below, it collapses to
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ProgressBar which smoothly scales
/// </summary>
public class ProgressBarSmooth : ProgressBar
{
    [SerializeField] private Image _fill;

    private float _initScaleX;

    protected override void Awake()
    {
        base.Awake();
        _initScaleX = _fill.transform.localScale.x;
    }

    public override Color col { 
        get {
            return _fill.color;
        }
        set {
            _fill.color = value;
        }
    }

    protected override void Scale()
    {
        _fill.transform.localScale = new Vector3(max > 0f ? _initScaleX * (val / max) : 0f, 1, 1);

        base.Scale();
    }
}
