/*
 * Shows a ranked bar plot. Plot calls Reset to stop any running coroutine, destroy earlier bars
 * and clear the label, then sets the new label and starts PlotLoop. PlotLoop sorts the values from
 * largest to smallest and spawns one HUDElement per entry under the layout parent, up to a cap,
 * pausing between entries.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIPlot : MonoBehaviour 
{
    public class UIPlotData : IComparable<UIPlotData>
    {
        public float value;
        public LangKeyData label;

        public int CompareTo(UIPlotData other)
        {
            // The comparison is negated so Sort orders values from largest to smallest, leaving
            // the largest value first.
            return -value.CompareTo(other.value);
        }
    }

    /// <summary>
    /// A negative value means no cap; with 5 and eight values, five bars are plotted.
    /// </summary>
    [SerializeField] private int _maxEntries = -1;
    /// <summary>
    /// At zero or below, yi stays null, so one bar is added per frame.
    /// </summary>
    [SerializeField] private float _delayTimePerEntry = -1f;
    [SerializeField] private bool _fadeInElements = true;

    [SerializeField] private HUDElement _plotElement;
    [SerializeField] private Transform _layoutParent;

    private LangText _lbl;
    private LangText lbl {
        get {
            if(_lbl == null) {
                _lbl = GetComponentInChildren<LangText>();
            }
            return _lbl;
        }
    }

    private List<HUDElement> _dataPoints = new List<HUDElement>();
    private Coroutine _plotLoop;

    public void Reset()
    {
        if(_plotLoop != null) {
            StopCoroutine(_plotLoop);
        }
        foreach(HUDElement hud in _dataPoints)
        {
            if(hud) Destroy(hud.gameObject);
        }
        lbl.Clear();
    }

    public void SetLabel(LangKeyData label)
    {
        lbl.Set(label);
    }

    public void Plot(LangKeyData label, List<UIPlotData> values)
    {
        Reset();
        SetLabel(label);
        _plotLoop = StartCoroutine(PlotLoop(values)); 
    }
    
    private IEnumerator PlotLoop(List<UIPlotData> values)
    {
        // List.Sort reorders the caller's list in place.
        values.Sort();
        int maxEntries;
        if(_maxEntries < 0) {
            maxEntries = values.Count;
        } else {
            maxEntries = Mathf.Min(_maxEntries, values.Count);
        }
        YieldInstruction yi = null;
        if(_delayTimePerEntry > 0f) {
            yi = new WaitForSeconds(_delayTimePerEntry);
        }

        for(int i = 0; i < maxEntries; ++i)
        {
            HUDElement h = Instantiate(_plotElement);
            h.Fade(true);
            h.transform.SetParent(_layoutParent, false);
            // Every bar's max is the first, largest value, so the top bar is full and others scale
            // against it; for values 8 and 2, the second bar shows a quarter.
            h.max = values[0].value;
            UIPlotData data = values[i];
            h.val = data.value;
            h.SetLabel(data.label.obj, data.label.key);
            _dataPoints.Add(h);

            if(_fadeInElements) {
                CanvasFader cf = h.GetComponent<CanvasFader>();
                if(cf) cf.FadeIn();
            }
            // A null yield waits a single frame.
            yield return yi;
        }
    }
}
