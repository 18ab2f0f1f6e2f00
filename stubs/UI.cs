// Stand-in for the Unity engine's UI (Canvas, CanvasGroup, Image, Slider, the pointer handler
// interfaces) and the TextMeshPro package's text, input field and dropdown. Each keeps the value
// the scripts and the player read and write; nothing is drawn and no event system runs.
namespace UnityEngine
{
    public class Canvas : Component { }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1);
    }

    public class Slider : Component
    {
        public float value { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.Events
{
    /// <summary>The namespace is imported by UpdateHandler; this is its plainest type.</summary>
    public delegate void UnityAction();
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Component
    {
        public string text { get; set; } = "";
    }

    public class TMP_InputField : Component
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : Component
    {
        public int value { get; set; }
    }
}
