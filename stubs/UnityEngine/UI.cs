// Stand-in for the Unity UI and event system, not the real ones: the widgets hold their state, and
// RaycastAll hit-tests the active RectTransforms at a screen point. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic { }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void Awake() { current = this; }

        // Screen positions: a UI object's position is its centre in pixels.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy && o.transform is RectTransform))
            {
                RectTransform t = (RectTransform)go.transform;
                if (t.rect.Contains(eventData.position - (Vector2)t.position))
                    raycastResults.Add(new RaycastResult { gameObject = go });
            }
        }
    }
}
