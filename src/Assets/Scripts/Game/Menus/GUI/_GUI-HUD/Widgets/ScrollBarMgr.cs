using System.Collections;
using Sigtrap.BetterUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Automaintains scroll position;
/// Ensures status of scrollbar is correct
/// </summary>
public class ScrollBarMgr : MonoBehaviour 
{
    [SerializeField] private Scrollbar _bar;
    [SerializeField] private RectTransform _scrollRect;

    private RectTransform _rt;
    private bool _dirty;

    private RectTransform rt {
        get {
            if(_rt == null) {
                _rt = transform as RectTransform;
            }
            return _rt;
        }
    }

    private void OnRectTransformDimensionsChange()
    {
        _dirty = true;
    }

    private IEnumerator Start()
    {
        yield return null;
        _bar.value = 0.99f;
        yield return null;
        _bar.value = 1f;
    }

    private void Update()
    {
        // Need to wait a frame after transform dimensions change for LayoutGroup to update
        if(_dirty) {
            bool show = _scrollRect.rect.height < rt.rect.height;
            if(show) _bar.value = 1f; // reset scroll if dirty
            _bar.gameObject.SetActive(show);
            _dirty = false;
        }
    }   

    /// <summary>
    /// Call when show/hide rect
    /// </summary>
    public void ScrollToChild(Transform t)
    {
        if(t != null && rt.childCount > 0) {
            bool scroll = true;
            RectTransform target = t as RectTransform;
            BetterScrollRect brect = _scrollRect.GetComponent<BetterScrollRect>();
            // Check if scroll rect is better
            if(brect != null) {
                scroll = !brect.IsElementVisible(target);
            } else if(target != null) {
                // Use standardized scroll rect to avoid scaling issues
                Vector3[] targCs = new Vector3[4];
                Vector3[] viewCs = new Vector3[4];
                target.GetWorldCorners(targCs);
                _scrollRect.GetWorldCorners(viewCs);
                // Convert to scroll rect parent space
                for(int i = 0; i < 4; ++i) {
                    targCs[i] = _scrollRect.parent.InverseTransformPoint(targCs[i]);
                    viewCs[i] = _scrollRect.parent.InverseTransformPoint(viewCs[i]);
                }
                // MUST BE FULLY VISIBLE -- else shows scollbar
                scroll = targCs[0].y < viewCs[0].y || targCs[0].x < viewCs[0].x ||
                         targCs[1].y > viewCs[1].y || targCs[1].x < viewCs[1].x ||
                         targCs[2].y > viewCs[2].y || targCs[2].x > viewCs[2].x ||
                         targCs[3].y < viewCs[3].y || targCs[3].x > viewCs[3].x;
            }
            if(scroll) _bar.value = 1f - ((float)t.GetSiblingIndex() / rt.childCount);
        }
    }
}
