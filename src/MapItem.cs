/*
 * Shows or hides a map mesh and records the state; subclasses can read visible but change it only
 * through MakeVisible and MakeInvisible.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class MapItem : View
{
    [SerializeField]
    private GameObject _mapMesh;
    private bool _visible;
    protected bool visible
    {
        get { return _visible; }
        private set { _visible = value; }
    }

    public void MakeVisible()
    {
        _mapMesh.SetActive(true);
        visible = true;
    }

    public void MakeInvisible()
    {
        _mapMesh.SetActive(false);
        visible = false;
    }
}
