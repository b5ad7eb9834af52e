/*
 * Divides a progress bar into segments and lights the first part of them in proportion to val over
 * max. Awake either clones the template segment a set number of times under this object or, with
 * no template, collects the segments already among its children. It then adds a helper component
 * to the parent, handing it this bar. Scale switches segments only when the lit count changes,
 * then defers to the base.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ProgressBar which is divided into segments, each toggled individually
/// </summary>
public class ProgressBarSegmented : ProgressBar
{
    [SerializeField] private ProgressBarSegment _segmentClone;
    [SerializeField] private int segments = 8;

    protected int _currentSegs;
    public List<ProgressBarSegment> _segs;

    public override Color col { 
        get {
            return _segs[0].col;
        }
        set {
            foreach(ProgressBarSegment s in _segs)
            {
                s.col = value;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _segs = new List<ProgressBarSegment>();
        if(_segmentClone != null)
        {
            for(int i = 0; i < segments; ++i)
            {
                _segs.Add(Instantiate(_segmentClone));
                _segs[i].transform.SetParent(transform, false);
            }
        } else {
            foreach(ProgressBarSegment seg in GetComponentsInChildren<ProgressBarSegment>())
            {
                _segs.Add(seg);
            }
        }
        ProgressBarSegmentedWorkaround w = transform.parent.gameObject.AddComponent<ProgressBarSegmentedWorkaround>();
        w.pbs = this;
    }

    protected override void Scale()
    {
        // Rounds up, so any progress above zero lights at least one segment: val 3, max 10 and 8
        // segments give 2.4, so 3 are lit. With max 0, every segment is lit.
        int target = max == 0f ? _segs.Count : ((int)Mathf.Ceil((val / max) * _segs.Count));
        if(target != _currentSegs)
        {
            for(int i = 0; i < _segs.Count; ++i)
            {
                if(i < target)
                {
                    _segs[i].Switch(true);
                } else {
                    _segs[i].Switch(false);
                }
            }
            _currentSegs = target;
        }
        base.Scale();
    }
}
