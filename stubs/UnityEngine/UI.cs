// Stand-in for the engine's UI (UnityEngine.UI, .EventSystems, .Events), written from the scripts'
// calls. No renderer and no layout engine: components keep their values and raise their events;
// the host delivers pointer and drag events (Host.Click, Host.Drag).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() { listeners.Clear(); }
        /// <summary>A copy for a clone, its listeners pointed at the clone (Instantiate).</summary>
        internal UnityEventBase CloneFor(Func<Delegate, Delegate> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.listeners.AddRange(listeners.Select(remap));
            return copy;
        }
        protected void Raise(params object[] args)
        {
            foreach (Delegate d in listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { Raise(); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { Raise(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>
    /// This is an empty behaviour here, with no current system, no selection and no raycasting.
    /// Unity's EventSystem routes input to the handlers.
    /// </summary>
    public class EventSystem : MonoBehaviour { }
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        /// <summary>
        /// This is a plain field here, not tied to any EventSystem. In Unity, setting it selects
        /// the object through the event system.
        /// </summary>
        public GameObject selectedObject;
    }
    public struct RaycastResult { public GameObject gameObject; }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public Vector2 delta;
        public GameObject pointerPress;
        public GameObject pointerEnter;
        public RaycastResult pointerCurrentRaycast;
        /// <summary>No camera renders a canvas here (all are as overlay canvases), so none.</summary>
        public Camera pressEventCamera { get { return null; } }
        public override string ToString() { return "position: " + position + " delta: " + delta; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        Material mat;
        /// <summary>As in the engine, every Graphic without a material of its own shares this one.</summary>
        static readonly Material defaultMat = new Material();
        public Material material { get { return mat ?? defaultMat; } set { mat = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual void SetNativeSize() { }
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
        public float alphaHitTestMinimumThreshold;
        public float preferredWidth { get { return sprite == null ? 0 : sprite.rect.width; } }
        public float preferredHeight { get { return sprite == null ? 0 : sprite.rect.height; } }
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        }
    }

    /// <summary>Measured plainly: each character one font size wide, each line one font size high.</summary>
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public float preferredWidth { get { return (text ?? "").Split('\n').Max(l => l.Length) * fontSize; } }
        public float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize; } }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit;
        public FitMode verticalFit;
        /// <summary>
        /// This runs on every LateUpdate rather than on a layout rebuild. MinSize takes the
        /// preferred size here too, where Unity fits MinSize to the minimum size.
        /// </summary>
        void LateUpdate()
        {
            Text t = GetComponent<Text>();
            Image i = GetComponent<Image>();
            RectTransform rt = (RectTransform)transform;
            float w = t != null ? t.preferredWidth : i != null ? i.preferredWidth : rt.sizeDelta.x;
            float h = t != null ? t.preferredHeight : i != null ? i.preferredHeight : rt.sizeDelta.y;
            rt.sizeDelta = new Vector2(horizontalFit == FitMode.Unconstrained ? rt.sizeDelta.x : w,
                                       verticalFit == FitMode.Unconstrained ? rt.sizeDelta.y : h);
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
        /// <summary>
        /// Only interactable is checked here, so a disabled or inactive toggle still flips. Unity's
        /// Toggle ignores the click unless it is both active and interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (interactable) isOn = !isOn; }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        public int characterLimit;
        string value = "";
        /// <summary>The host focuses the field while the player types.</summary>
        public bool isFocused;
        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (this.value == v) return;
                this.value = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue does not clamp the current value again here, as Unity's
        /// setters do.
        /// </summary>
        public float minValue = 0f;
        public float maxValue = 1f;
        float current;
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>
    /// Content scrolls within this rect (the viewport): content.localPosition.y 0 shows its top, and
    /// pulling down past the top makes it negative. A drag moves the content by the pointer's delta
    /// and raises onValueChanged; after the drag it springs back inside its range.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        bool dragging;

        Vector2 Range
        {
            get
            {
                Vector2 view = ((RectTransform)transform).sizeDelta;
                return content == null ? Vector2.zero : new Vector2(Mathf.Max(0, content.sizeDelta.x - view.x), Mathf.Max(0, content.sizeDelta.y - view.y));
            }
        }
        public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } }
        public float verticalNormalizedPosition
        {
            get { return Range.y == 0 ? (content != null && content.localPosition.y > 0 ? 0 : 1) : 1 - content.localPosition.y / Range.y; }
            set { SetContent(content.localPosition.x, (1 - value) * Range.y); }
        }
        public float horizontalNormalizedPosition
        {
            get { return Range.x == 0 ? 0 : -content.localPosition.x / Range.x; }
            set { SetContent(-value * Range.x, content.localPosition.y); }
        }
        void SetContent(float x, float y)
        {
            Vector3 before = content.localPosition;
            content.localPosition = new Vector3(x, y, before.z);
            if (content.localPosition != before) onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnBeginDrag(PointerEventData eventData) { dragging = true; }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector3 p = content.localPosition;
            // The raw pointer delta is added, with no rubber-band resistance past the ends.
            // Unity's elastic movement applies that resistance while dragging.
            SetContent(horizontal ? p.x + eventData.delta.x : p.x, vertical ? p.y + eventData.delta.y : p.y);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }
        /// <summary>
        /// Content snaps back within one LateUpdate here. Unity's elastic movement eases back over
        /// time, and its clamped movement never lets the content leave the range.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (dragging || content == null) return;
            Vector3 p = content.localPosition;
            float x = horizontal ? Mathf.Clamp(p.x, -Range.x, 0) : p.x;
            float y = vertical ? Mathf.Clamp(p.y, 0, Range.y) : p.y;
            if (x != p.x || y != p.y) SetContent(x, y);
        }
    }
}
