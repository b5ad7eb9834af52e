/*
 * A segment drawn by a 3D renderer: Switch tints the first child renderer's material with the on
 * or off colour, and that per-instance material is destroyed along with the object.
 */
using UnityEngine;

public class ProgressBarSegment3D : ProgressBarSegment 
{
    [SerializeField] private Color _on;
    [SerializeField] private Color _off;

    private Material _mat;

    public override Color col {
        get {
            return _on;
        }
        set {
            _on = value;
        }
    }

    public override void Switch(bool on)
    {
        if(_mat == null) {
            _mat = GetComponentInChildren<Renderer>().material;
        }
        _mat.SetColor("_TintColor", on ? _on : _off);
    }

    private void OnDestroy()
    {
        Destroy(_mat);
    }
}
