// Stand-in for Unity's UnityEngine API (UnityEngine.EventSystems): a plain engine stand-in, not Unity.
// The event system keeps the selected object, runs its input module each frame, and delivers events
// to the components of an object that implement the handler interface.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        /// <summary>Marks the event used; nothing in the stand-in asks whether it was.</summary>
        public void Use() { }

        public GameObject selectedObject
        {
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set
            {
                if (m_EventSystem != null)
                    m_EventSystem.SetSelectedGameObject(value, this);
            }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }

        public MoveDirection moveDir { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (!(data is T result))
                throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data == null ? "null" : data.GetType().ToString(), typeof(T)));
            return result;
        }

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));

        /// <summary>
        /// Calls functor on every component of target that implements T (behaviours only when active
        /// and enabled); nothing when target is null or inactive. True when a handler was found.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            var handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T handler))
                    continue;
                if (c is Behaviour b && !b.isActiveAndEnabled)
                    continue;
                handlers.Add(handler);
            }
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }

    /// <summary>Base of the UI components: the messages are protected virtuals that subclasses override.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>
    /// Holds the selected object and, each frame in its Update, activates the first enabled input
    /// module on its object that wants to be active and calls its Process.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        List<BaseInputModule> modules = new List<BaseInputModule>();
        BaseInputModule activeModule;
        GameObject selected;
        bool selectionGuard;
        BaseEventData dummyData;

        static EventSystem()
        {
            World.Reset += () => systems.Clear();
        }

        protected EventSystem() { }

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set
            {
                int index = systems.IndexOf(value);
                if (index >= 0)
                {
                    systems.RemoveAt(index);
                    systems.Insert(0, value);
                }
            }
        }

        public bool sendNavigationEvents { get; set; } = true;
        public GameObject currentSelectedGameObject { get { return selected; } }
        public bool alreadySelecting { get { return selectionGuard; } }

        /// <summary>The module activated in Update; before that, the first enabled input module on this object.</summary>
        public BaseInputModule currentInputModule
        {
            get
            {
                // Before any module has been activated, this stub falls back to the first enabled
                // input module on the object. Unity's currentInputModule returns only the module
                // that Update has activated, so it is null until then.
                if (activeModule != null && activeModule.isActiveAndEnabled)
                    return activeModule;
                foreach (BaseInputModule m in GetComponents<BaseInputModule>())
                    if (m.isActiveAndEnabled)
                        return m;
                return null;
            }
        }

        BaseEventData baseEventDataCache
        {
            get
            {
                if (dummyData == null)
                    dummyData = new BaseEventData(this);
                return dummyData;
            }
        }

        public void UpdateModules()
        {
            modules = new List<BaseInputModule>();
            foreach (BaseInputModule m in GetComponents<BaseInputModule>())
                if (m.IsActive())
                    modules.Add(m);
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, baseEventDataCache); }

        /// <summary>Sends OnDeselect to the old selection's handlers and OnSelect to the new one's.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            selectionGuard = true;
            if (selected == this.selected)
            {
                selectionGuard = false;
                return;
            }
            ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.selectHandler);
            selectionGuard = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            if (activeModule != null)
            {
                activeModule.DeactivateModule();
                activeModule = null;
            }
            systems.RemoveAll(s => ReferenceEquals(s, this));
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this)
                return;
            // This stub rebuilds the module list on every frame. Unity rebuilds it only when an
            // input module is enabled or disabled and calls UpdateModules.
            UpdateModules();
            foreach (BaseInputModule m in modules)
                m.UpdateModule();

            bool changedModule = false;
            foreach (BaseInputModule m in modules)
            {
                if (m.IsModuleSupported() && m.ShouldActivateModule())
                {
                    if (activeModule != m)
                    {
                        ChangeEventModule(m);
                        changedModule = true;
                    }
                    break;
                }
            }
            if (activeModule == null)
            {
                foreach (BaseInputModule m in modules)
                {
                    if (m.IsModuleSupported())
                    {
                        ChangeEventModule(m);
                        changedModule = true;
                        break;
                    }
                }
            }
            if (!changedModule && activeModule != null)
                activeModule.Process();
        }

        void ChangeEventModule(BaseInputModule module)
        {
            if (activeModule == module)
                return;
            if (activeModule != null)
                activeModule.DeactivateModule();
            if (module != null)
                module.ActivateModule();
            activeModule = module;
        }
    }

    /// <summary>Base of input modules: the EventSystem on the same object calls Process each frame while it is active.</summary>
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        EventSystem m_EventSystem;
        AxisEventData m_AxisEventData;
        BaseEventData m_BaseEventData;

        protected EventSystem eventSystem
        {
            get
            {
                if (m_EventSystem == null)
                    m_EventSystem = GetComponent<EventSystem>();
                return m_EventSystem;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystem = GetComponent<EventSystem>();
            if (m_EventSystem != null)
                m_EventSystem.UpdateModules();
        }

        protected override void OnDisable()
        {
            if (m_EventSystem != null)
                m_EventSystem.UpdateModules();
            base.OnDisable();
        }

        public abstract void Process();

        protected static MoveDirection DetermineMoveDirection(float x, float y) { return DetermineMoveDirection(x, y, 0.6f); }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (x * x + y * y < deadZone * deadZone)
                return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y))
                return x > 0f ? MoveDirection.Right : MoveDirection.Left;
            return y > 0f ? MoveDirection.Up : MoveDirection.Down;
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            if (m_AxisEventData == null)
                m_AxisEventData = new AxisEventData(eventSystem);
            m_AxisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return m_AxisEventData;
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            if (m_BaseEventData == null)
                m_BaseEventData = new BaseEventData(eventSystem);
            return m_BaseEventData;
        }

        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void DeactivateModule() { }
        public virtual void ActivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() { return true; }
    }
}
