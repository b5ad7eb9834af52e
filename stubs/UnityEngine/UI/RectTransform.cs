// Stand-in for UnityEngine: RectTransform, Canvas, CanvasGroup, RenderMode (layout values held with Unity's anchor math)
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        static Vector2 Mul(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform p)
                {
                    Rect pr = p.rect;
                    size += Mul(new Vector2(pr.width, pr.height), anchorMax - anchorMin);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            Vector2 a = anchorMin + Mul(anchorMax - anchorMin, pivot);
            return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 l = localPosition; return new Vector2(l.x, l.y) - AnchorReference(); }
            set { Vector2 r = AnchorReference() + value; localPosition = new Vector3(r.x, r.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { Vector2 r = AnchorReference() + new Vector2(value.x, value.y); localPosition = new Vector3(r.x, r.y, value.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Mul(sizeDelta, pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Mul(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Mul(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Mul(d, pivot);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        /// <summary>
        /// Empty in this stub; Unity runs pending layout and canvas rebuilds here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}
