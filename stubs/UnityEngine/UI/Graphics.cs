// Stand-in for UnityEngine.UI: Graphic, Text, Image, layout and raycaster components (values held, nothing drawn)
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Material _material;
        public Color color = Color.white;
        public virtual Material material
        {
            get { return _material ?? (_material = new Material(Shader.Find("UI/Default"))); }
            set { _material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string _text = "";
        public Font font;
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
    }

    public class Image : MaskableGraphic { }

    public abstract class BaseRaycaster : UIBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster { }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup { }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub; Unity queues the layout to be rebuilt at the next canvas
        /// update.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
