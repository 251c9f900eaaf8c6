// Stand-in for the engine's UI event system (UnityEngine.EventSystems), written from the scripts' calls.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }

    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }

    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }

    public class BaseEventData
    {
        readonly EventSystem system;

        public BaseEventData(EventSystem eventSystem)
        {
            system = eventSystem;
        }

        public bool used { get; private set; }

        public void Use() => used = true;

        public GameObject selectedObject
        {
            get => system.currentSelectedGameObject;
            set => system.SetSelectedGameObject(value, this);
        }
    }

    public class AxisEventData : BaseEventData
    {
        public Vector2 moveVector;
        public MoveDirection moveDir = MoveDirection.None;

        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        public static readonly EventFunction<ISubmitHandler> submitHandler = (h, e) => h.OnSubmit(e);
        public static readonly EventFunction<ICancelHandler> cancelHandler = (h, e) => h.OnCancel(e);
        public static readonly EventFunction<IMoveHandler> moveHandler = (h, e) => h.OnMove((AxisEventData)e);
        public static readonly EventFunction<IUpdateSelectedHandler> updateSelectedHandler = (h, e) => h.OnUpdateSelected(e);

        /// <summary>
        /// Unlike Unity, which catches and logs an exception thrown by a handler, here the
        /// exception stops the loop and reaches the caller.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            bool handled = false;
            foreach (T handler in target.GetComponents<T>())
            {
                if (!(handler is Behaviour b) || b.isActiveAndEnabled)
                {
                    functor(handler, eventData);
                    handled = true;
                }
            }
            return handled;
        }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current;
        public GameObject firstSelectedGameObject;
        GameObject selected, last;
        BaseInputModule module;

        public GameObject currentSelectedGameObject => selected;

        public GameObject lastSelectedGameObject => last;

        /// <summary>
        /// This only records the change. Unlike Unity, it sends no OnDeselect or OnSelect and
        /// ignores the event data argument.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer = null)
        {
            if (selected != this.selected)
            {
                last = this.selected;
                this.selected = selected;
            }
        }

        /// <summary>
        /// The last EventSystem enabled becomes current here, while Unity keeps the earliest one
        /// still enabled.
        /// </summary>
        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        // With no current module the supported one is activated at once (asked or not) and not
        // processed that frame; after that it is processed every frame until disabled or unsupported.
        void Update()
        {
            // Unlike Unity, only the first module is checked and ShouldActivateModule is never
            // asked. This also runs on every enabled EventSystem, not just the current one.
            BaseInputModule m = GetComponent<BaseInputModule>();
            bool ok = m != null && m.isActiveAndEnabled && m.IsModuleSupported();
            if (module != null && !ok)
            {
                module.DeactivateModule();
                module = null;
            }
            if (ok && module == null)
            {
                module = m;
                m.ActivateModule();
            }
            else if (module != null)
            {
                module.Process();
            }
        }

        internal static void HostReset() => current = null;
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public virtual bool IsModuleSupported() => true;

        public virtual bool ShouldActivateModule() => isActiveAndEnabled;

        public virtual void ActivateModule()
        {
        }

        public virtual void DeactivateModule()
        {
        }

        public abstract void Process();

        protected BaseEventData GetBaseEventData() => new BaseEventData(eventSystem);

        protected AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            AxisEventData data = new AxisEventData(eventSystem) { moveVector = new Vector2(x, y) };
            if (x * x + y * y > moveDeadZone * moveDeadZone)
            {
                data.moveDir = x * x > y * y ? (x > 0 ? MoveDirection.Right : MoveDirection.Left) : (y > 0 ? MoveDirection.Up : MoveDirection.Down);
            }
            return data;
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        protected void ClearSelection() => eventSystem.SetSelectedGameObject(null, GetBaseEventData());
    }
}
