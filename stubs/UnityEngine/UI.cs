// Stand-in for the Unity engine (UnityEngine, .UI, .Events, .EventSystems): cameras, canvases, UI components and events (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>A camera.</summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.FindAll<Camera>()) if (camera.enabled) return camera;
                return null;
            }
        }
    }

    /// <summary>A UI root.</summary>
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    /// <summary>Alpha and raycast/interaction switches for a UI subtree.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        private float currentAlpha = 1f;
        public float alpha { get { return currentAlpha; } set { currentAlpha = Mathf.Clamp01(value); } }
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    /// <summary>A listener without arguments.</summary>
    public delegate void UnityAction();
    /// <summary>A listener with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Base of the events; listeners run in order over a copy of the list.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() { calls.Clear(); }
    }

    /// <summary>An event without arguments.</summary>
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    /// <summary>An event with one argument.</summary>
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the pointer handler interfaces.</summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>Told when the pointer enters the object (EngineHost.Hover).</summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>Told when the object is clicked (EngineHost.Click).</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>A pointer event.</summary>
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    /// <summary>The event system; current is the first one enabled.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        private void OnEnable() { if (current == null) current = this; }
        private void OnDisable() { if (current == this) current = null; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Base of drawn UI elements.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>Whether the element receives pointer clicks and hovers.</summary>
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Shows a text.</summary>
    public class Text : Graphic
    {
        public string text { get; set; }
    }

    /// <summary>Base of interactive controls.</summary>
    public class Selectable : MonoBehaviour
    {
        private Image targetImage;
        public bool interactable { get; set; } = true;

        /// <summary>The control's image: the one set, else the Image on the same object.</summary>
        public Image image
        {
            get { return targetImage != null ? targetImage : GetComponent<Image>(); }
            set { targetImage = value; }
        }
    }

    /// <summary>A push button.</summary>
    public class Button : Selectable
    {
        /// <summary>The click event type.</summary>
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>A slider between minValue and maxValue.</summary>
    public class Slider : Selectable
    {
        private float current;

        /// <summary>The value-changed event type.</summary>
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        /// <summary>Clamped; setting a different value raises onValueChanged.</summary>
        public float value { get { return current; } set { Set(value, true); } }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, minValue, maxValue);
            if (clamped == current) return;
            current = clamped;
            if (notify) onValueChanged.Invoke(clamped);
        }
    }

    /// <summary>A scrollbar: value and handle size in 0..1.</summary>
    public class Scrollbar : Selectable
    {
        private float current;
        private float currentSize = 0.2f;

        /// <summary>The value-changed event type.</summary>
        public class ScrollEvent : UnityEvent<float>
        {
        }

        public RectTransform handleRect { get; set; }
        /// <summary>Clamped to 0..1; setting a different value raises onValueChanged.</summary>
        public float value { get { return current; } set { Set(value, true); } }
        public float size { get { return currentSize; } set { currentSize = Mathf.Clamp01(value); } }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp01(input);
            if (clamped == current) return;
            current = clamped;
            if (notify) onValueChanged.Invoke(clamped);
        }
    }
}
