// Stand-in for the Unity engine (UnityEngine): UnityEvent, uGUI widgets, the event system and IMGUI (GUI) recording.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> l = new List<UnityAction>();
        public void AddListener(UnityAction call) { l.Add(call); }
        public void RemoveAllListeners() { l.Clear(); }
        public void Invoke() { foreach (var a in l.ToArray()) a(); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }
    public class PointerEventData : BaseEventData { public PointerEventData(EventSystem eventSystem) : base(eventSystem) { } }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem cur;
        /// <summary>
        /// current is created on first read in this stub, so it is never null; in Unity it stays
        /// null until an EventSystem is enabled in a scene.
        /// </summary>
        public static EventSystem current { get { if (cur == null) cur = new EventSystem(); return cur; } set { cur = value; } }
        // Nothing lays the UI out here, so whether the pointer is over a UI element is set from outside.
        public bool pointerOverUI { get; set; }
        public bool IsPointerOverGameObject() { return pointerOverUI; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverUI; }

        // A UI click: the first object from go upward with an enabled click handler gets it on every such component.
        public static void Click(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null && t.go.activeInHierarchy; t = t.par)
            {
                bool any = false;
                foreach (var c in t.go.comps.ToArray())
                {
                    var h = c as IPointerClickHandler; var b = c as Behaviour;
                    if (h == null || b != null && !b.isActiveAndEnabled) continue;
                    any = true;
                    try { h.OnPointerClick(new PointerEventData(current)); }
                    catch (Exception e) { Debug.LogError(e.ToString()); }
                }
                if (any) return;
            }
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        public void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
    }

    public class RawImage : MaskableGraphic { public Texture texture { get; set; } }
    public class Text : MaskableGraphic { public string text { get; set; } = ""; }
    public class Selectable : UIBehaviour { public bool interactable { get; set; } = true; }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// The event data is ignored here, so any pointer button clicks; Unity's Button reacts only
        /// to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && interactable) onClick.Invoke(); }
    }

    public class Scrollbar : Selectable
    {
        float v;
        public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
    }
}

namespace UnityEngine
{
    // IMGUI: draws nothing, records the texts of each OnGUI pass; Press makes a drawn button report a click.
    public static class GUI
    {
        public static List<string> Shown = new List<string>();
        internal static List<string> pass = new List<string>();
        static readonly List<string> pressed = new List<string>();

        public static void Press(string caption) { pressed.Add(caption); }
        internal static void Clear() { Shown = new List<string>(); pass = new List<string>(); pressed.Clear(); }

        public static void Box(Rect position, string text) { pass.Add(text ?? ""); }
        public static bool Button(Rect position, string text) { pass.Add(text ?? ""); return pressed.Remove(text); }
    }
}
