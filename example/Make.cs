// The host's building blocks for scenes and prefabs: named objects with the components the
// scripts look up.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Every factory here builds on Object or UI, so each new object is parented with SetParent(parent,
/// false). Its local position, rotation and scale stay as set, which places it at the parent's
/// origin instead of keeping its world position.
/// </summary>
public static class Make
{
    public static GameObject Object(string name, Transform parent)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the scene root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Object(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Object(name, parent);
        // This is set after parenting, so the position is relative to parent, or to the world when
        // parent is null.
        go.transform.localPosition = localPosition;
        return go;
    }

    public static GameObject Mesh(string name, Transform parent, Color color)
    {
        GameObject go = Object(name, parent);
        go.AddComponent<MeshFilter>();
        // Each mesh gets its own material, so recolouring one object leaves the others built here
        // unchanged.
        go.AddComponent<MeshRenderer>().material = new Material { color = color };
        return go;
    }

    public static GameObject Particles(string name, Transform parent, float duration)
    {
        GameObject go = Object(name, parent);
        var particles = go.AddComponent<ParticleSystem>();
        particles.duration = duration;
        particles.stopAction = ParticleSystemStopAction.Disable;
        go.AddComponent<ParticleSystemRenderer>().material = new Material();
        // The system starts inactive. With stopAction Disable it turns its object off again when
        // it stops, so each burst needs the object activated anew.
        go.SetActive(false);
        return go;
    }

    public static GameObject UI(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    public static Text Text(string name, Transform parent, string text)
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent)
    {
        return UI(name, parent).AddComponent<Image>();
    }

    // A button with an image and, when given, a label, calling onClick; its presses play the
    // button sounds through pointerDown and pointerUp.
    public static Button Button(string name, Transform parent, string label, UnityAction onClick, UnityAction pointerDown = null, UnityAction pointerUp = null)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        // The label is a Text child that takes the button's own name; a null label gives an
        // image-only button.
        if (label != null) Text(name, go.transform, label);
        if (onClick != null) b.onClick.AddListener(onClick);
        // The EventTrigger is added only when pointerDown is given, and pointerUp is wired
        // together with it, never on its own.
        if (pointerDown != null)
        {
            var trigger = go.AddComponent<EventTrigger>();
            trigger.triggers.Add(Entry(EventTriggerType.PointerDown, pointerDown));
            trigger.triggers.Add(Entry(EventTriggerType.PointerUp, pointerUp));
        }
        return b;
    }

    static EventTrigger.Entry Entry(EventTriggerType type, UnityAction call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        // The trigger hands event data to its listeners, and the lambda drops that data so a plain
        // UnityAction can be called.
        entry.callback.AddListener(data => call());
        return entry;
    }

    // The icon child of a button that ButtonAvailSwitcher swaps between its sprites.
    public static ButtonAvailSwitcher Switcher(Transform parent)
    {
        // The switcher sits on a child Image named Icon, and each of its four sprites is a
        // separate object with its own name, so which one is showing can be told by name.
        Image icon = Image("Icon", parent);
        var s = icon.gameObject.AddComponent<ButtonAvailSwitcher>();
        s.activeSprite = new Sprite { name = "active" };
        s.passiveSprite = new Sprite { name = "passive" };
        s.activeSpriteHover = new Sprite { name = "activeHover" };
        s.passiveSpriteHover = new Sprite { name = "passiveHover" };
        return s;
    }
}
