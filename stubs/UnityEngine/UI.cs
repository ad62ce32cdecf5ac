// Stand-in for Unity's UnityEngine API (UI: RectTransform, CanvasGroup, UnityEngine.Events, UnityEngine.UI):
// a plain engine stand-in, not Unity. Nothing is drawn; the components keep their data, and the
// selectables answer the events the event system sends them as Unity's do.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// A transform with a rectangle: size from sizeDelta and the anchors' share of the parent's
    /// rectangle (the screen when the parent is not a RectTransform); anchoredPosition is the local
    /// position relative to the anchors.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        internal override void OnCopied(Component source)
        {
            if (source is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
                sizeDelta = r.sizeDelta;
            }
        }

        Rect ParentRect
        {
            get
            {
                if (parent is RectTransform p)
                    return p.rect;
                return new Rect(0f, 0f, Screen.width, Screen.height);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * pr.width;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * pr.height;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners called in the order added.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> calls = new List<Delegate>();

        internal void AddCall(Delegate call) { calls.Add(call); }

        internal Delegate[] Calls { get { return calls.ToArray(); } }

        /// <summary>
        /// After Instantiate: listeners that are methods of objects inside the copied hierarchy are
        /// pointed at the copies of those objects (as Unity does for the listeners set up in a scene
        /// or prefab). sourceOwner is the original component holding the event, copyOwner its copy.
        /// </summary>
        internal void Remap(Component sourceOwner, Component copyOwner)
        {
            // Every listener in the list is remapped, including those added with AddListener at
            // run time; in Unity only persistent listeners (set up in a scene or prefab) are
            // remapped, and run-time listeners are not carried into an Instantiate copy.
            for (int i = 0; i < calls.Count; i++)
            {
                Delegate d = calls[i];
                if (!(d.Target is Object target) || d.Method.IsStatic)
                    continue;
                Object mapped = MapIntoCopy(target, sourceOwner, copyOwner);
                if (!ReferenceEquals(mapped, target) && mapped != null)
                    calls[i] = Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
            }
        }

        static Object MapIntoCopy(Object target, Component sourceOwner, Component copyOwner)
        {
            Transform targetTransform = target is Component c ? c.transform : target is GameObject g ? g.transform : null;
            if (targetTransform == null)
                return target;
            // The copied hierarchy's root has no parent while it is being copied; the original
            // root sits as many levels above sourceOwner.
            Transform copyRoot = copyOwner.transform;
            Transform sourceRoot = sourceOwner.transform;
            while (copyRoot.parent != null)
            {
                copyRoot = copyRoot.parent;
                sourceRoot = sourceRoot.parent;
                if (sourceRoot == null)
                    return target;
            }
            var path = new List<int>();
            for (Transform t = targetTransform; t != sourceRoot; t = t.parent)
            {
                if (t == null)
                    return target;
                path.Insert(0, t.GetSiblingIndex());
            }
            Transform mapped = copyRoot;
            foreach (int index in path)
            {
                if (index >= mapped.childCount)
                    return target;
                mapped = mapped.GetChild(index);
            }
            if (target is GameObject)
                return mapped.gameObject;
            int slot = targetTransform.gameObject.components.IndexOf((Component)target);
            List<Component> copies = mapped.gameObject.components;
            return slot >= 0 && slot < copies.Count && copies[slot].GetType() == target.GetType() ? copies[slot] : target;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (Delegate d in Calls)
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls)
                ((UnityAction<T0>)d)(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>The object's transform when it is a RectTransform.</summary>
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string content = "";

        public string text { get { return content; } set { content = value ?? ""; } }
        public FontStyle fontStyle { get; set; }
    }

    /// <summary>
    /// Something the player can select: interactable unless it or a CanvasGroup above it says
    /// otherwise; moves pick the nearest selectable in that direction (Unity's automatic navigation).
    /// </summary>
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        static readonly List<Selectable> s_List = new List<Selectable>();

        bool m_Interactable = true;

        static Selectable()
        {
            World.Reset += () => s_List.Clear();
        }

        protected Selectable() { }

        public Graphic targetGraphic { get; set; }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable)
                        return false;
            return true;
        }

        protected override void Awake()
        {
            if (targetGraphic == null)
                targetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_List.Add(this);
        }

        protected override void OnDisable()
        {
            s_List.RemoveAll(s => ReferenceEquals(s, this));
            base.OnDisable();
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right:
                    Navigate(eventData, FindSelectableOnRight());
                    break;
                case MoveDirection.Up:
                    Navigate(eventData, FindSelectableOnUp());
                    break;
                case MoveDirection.Left:
                    Navigate(eventData, FindSelectableOnLeft());
                    break;
                case MoveDirection.Down:
                    Navigate(eventData, FindSelectableOnDown());
                    break;
            }
        }

        void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive())
                eventData.selectedObject = sel.gameObject;
        }

        public virtual Selectable FindSelectableOnLeft() { return FindSelectable(transform.rotation * Vector3.left); }
        public virtual Selectable FindSelectableOnRight() { return FindSelectable(transform.rotation * Vector3.right); }
        public virtual Selectable FindSelectableOnUp() { return FindSelectable(transform.rotation * Vector3.up); }
        public virtual Selectable FindSelectableOnDown() { return FindSelectable(transform.rotation * Vector3.down); }

        /// <summary>The interactable selectable scoring highest on dot(dir, offset) / |offset|^2 among those ahead.</summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            // Distances are measured from this object's transform position, and each candidate's
            // offset from its transform position; Unity's automatic navigation measures from the
            // point on this selectable's rectangle edge facing the direction to the centre of each
            // candidate's rectangle.
            Vector3 pos = transform.position;
            float maxScore = float.NegativeInfinity;
            Selectable bestPick = null;
            foreach (Selectable sel in s_List)
            {
                // Any interactable candidate counts here, since the stub keeps no navigation
                // settings; Unity also skips candidates whose navigation mode is None.
                if (sel == this || sel == null || !sel.IsInteractable())
                    continue;
                Vector3 offset = sel.transform.position - pos;
                float dot = Vector3.Dot(dir, offset);
                if (dot <= 0f)
                    continue;
                float score = dot / offset.sqrMagnitude;
                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = sel;
                }
            }
            return bestPick;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        protected Button() { }

        void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }

        internal override void OnCopied(Component source) { onClick.Remap(source, this); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        protected Toggle() { }

        /// <summary>Setting a different value calls onValueChanged with it.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }

        internal override void OnCopied(Component source) { onValueChanged.Remap(source, this); }
    }

    /// <summary>A left-to-right slider: value kept within minValue..maxValue (whole numbers if asked); left and right moves step it.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_MinValue;
        float m_MaxValue = 1f;
        float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        protected Slider() { }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        /// <summary>
        /// The step is always a tenth of the range, for example 0..1 gives 0.1. Unity uses a step
        /// of 1 when the slider's wholeNumbers option is set, and the stub has no such option.
        /// </summary>
        float StepSize { get { return (m_MaxValue - m_MinValue) * 0.1f; } }

        float ClampValue(float input)
        {
            return Mathf.Clamp(input, m_MinValue, m_MaxValue);
        }

        /// <summary>Clamps and stores the value; onValueChanged is called when it changed.</summary>
        void Set(float input)
        {
            float v = ClampValue(input);
            if (m_Value == v)
                return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            // Left and right always step the value, since this slider only runs left to right.
            // Unity steps only when the slider's direction is horizontal, reverses the step for a
            // right-to-left slider, and uses up and down for vertical sliders.
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    Set(value - StepSize);
                    break;
                case MoveDirection.Right:
                    Set(value + StepSize);
                    break;
                default:
                    base.OnMove(eventData);
                    break;
            }
        }

        public override Selectable FindSelectableOnLeft() { return null; }

        public override Selectable FindSelectableOnRight() { return null; }

        internal override void OnCopied(Component source) { onValueChanged.Remap(source, this); }
    }
}
