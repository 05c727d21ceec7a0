// Stand-in for the Unity UI packages (UnityEngine.UI, Events, EventSystems, UIElements, TMPro):
// the components keep their values; clicks come from the host through Engine.Click.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public class PointerEventData
    {
        public GameObject pointerPress;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public float verticalNormalizedPosition;
    }

    public static class LayoutRebuilder
    {
        /// <summary>No layout groups exist here: nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>
    /// This class has no members here, unlike the UI Toolkit ScrollView, which is a VisualElement
    /// with content and a scroll offset.
    /// </summary>
    public class ScrollView { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
