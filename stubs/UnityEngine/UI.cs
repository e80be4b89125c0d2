// A stand-in for the Unity engine: the UI, pointer event and TextMeshPro types that the game's
// scripts call. Nothing is drawn; each text given to a TextMeshPro is printed as one line.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        /// <summary>
        /// Always null here. Unity gives the camera of the press event, which is null for
        /// screen-space overlay canvases.
        /// </summary>
        public Camera pressEventCamera => null;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : Behaviour
    {
        string shownText;

        public Color color = new Color(1f, 1f, 1f, 1f);

        public string text
        {
            get => shownText;
            set
            {
                shownText = value;
                Engine.Print($"text {gameObject.name}: {value.Replace("\n", "\\n")}");
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
