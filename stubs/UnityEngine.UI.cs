// Stand-in for the Unity UI: texts, images, buttons with their click events, the input field and
// the event trigger, with UnityEvent and UnityAction. Nothing is drawn; the touch-screen stand-in
// clicks buttons by name and prints the texts.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        [System.NonSerialized] public List<Entry> triggers = new List<Entry>();

        internal void Fire(EventTriggerType type)
        {
            if (!enabled) return;
            foreach (Entry e in triggers)
                if (e.eventID == type) e.callback.Invoke(new BaseEventData());
        }
    }
}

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
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        [System.NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
        public SpriteState spriteState;

        // What the touch screen does when it taps the button: pointer down and up on its event
        // trigger, and the click if the button takes it.
        internal string Tap()
        {
            if (!gameObject.activeInHierarchy) return "is not active";
            if (!enabled) return "is disabled";
            if (!interactable) return "is not interactable";
            EventTrigger trigger = GetComponent<EventTrigger>();
            if (trigger != null) trigger.Fire(EventTriggerType.PointerDown);
            onClick.Invoke();
            if (trigger != null) trigger.Fire(EventTriggerType.PointerUp);
            return null;
        }
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
