// Stand-in for Sigtrap BetterUI: the button, slider and scroll rect variants that src uses
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sigtrap.BetterUI
{
    public class BetterButton : Button
    {
    }

    public class BetterSlider : Slider
    {
        // The step that one move of the slider changes its value by.
        public float increment;
    }

    public class BetterScrollRect : UIBehaviour
    {
        public RectTransform viewport;

        // True when the element's corners all lie inside the scroll view's visible area.
        public bool IsElementVisible(RectTransform element)
        {
            RectTransform view = viewport != null ? viewport : (RectTransform)transform;
            Vector3[] e = new Vector3[4], v = new Vector3[4];
            element.GetWorldCorners(e);
            view.GetWorldCorners(v);
            return e[0].x >= v[0].x && e[0].y >= v[0].y && e[2].x <= v[2].x && e[2].y <= v[2].y;
        }
    }
}
