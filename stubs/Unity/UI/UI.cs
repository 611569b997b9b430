// Stand-in for Unity's UnityEngine.UI (Graphic, Image, RawImage, Button, ScrollRect, ContentSizeFitter,
// LayoutRebuilder, GraphicRaycaster), UnityEngine.Canvas, and the ProceduralImage asset's
// UnityEngine.UI.ProceduralImage: state only, no layout is computed and nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>
        /// Null in this stub; Unity's Graphic returns a white default texture, and Image returns
        /// its sprite's texture when it has one.
        /// </summary>
        public virtual Texture mainTexture
        {
            get { return null; }
        }
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }

        public override Texture mainTexture
        {
            get { return texture; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; }

        public void CalculateLayoutInputVertical()
        {
        }
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        public void SetLayoutHorizontal()
        {
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }
}

namespace UnityEngine
{
    // Unity keeps Canvas in UnityEngine itself.
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}

namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
    }

    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        public abstract Vector4 CalculateRadius(Rect imageRect);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierID : Attribute
    {
        public string Name { get; }

        public ModifierID(string name)
        {
            Name = name;
        }
    }
}
