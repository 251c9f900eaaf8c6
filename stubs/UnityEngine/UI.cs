// Stand-in for the engine's UI widgets (UnityEngine.UI), written from the scripts' calls.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None,
            Explicit
        }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }

    public class Selectable : UIBehaviour, IMoveHandler
    {
        public bool interactable = true;
        /// <summary>
        /// Explicit with no targets by default, so moves go nowhere until the targets are set;
        /// Unity's default mode is automatic.
        /// </summary>
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit };

        public bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                    {
                        return false;
                    }
                }
            }
            return interactable;
        }

        protected bool Usable => isActiveAndEnabled && IsInteractable();

        public void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnMove(AxisEventData eventData) => Navigate(eventData);

        protected void Navigate(AxisEventData eventData)
        {
            if (navigation.mode != Navigation.Mode.Explicit)
            {
                return;
            }
            Selectable next = eventData.moveDir switch
            {
                MoveDirection.Left => navigation.selectOnLeft,
                MoveDirection.Right => navigation.selectOnRight,
                MoveDirection.Up => navigation.selectOnUp,
                MoveDirection.Down => navigation.selectOnDown,
                _ => null
            };
            if (next != null && next.Usable)
            {
                eventData.selectedObject = next.gameObject;
                eventData.Use();
            }
        }

        // Left/Right steps a value by delta per move while usable; other moves navigate.
        protected void Step(AxisEventData eventData, float delta, Action<float> add)
        {
            bool left = eventData.moveDir == MoveDirection.Left;
            if ((left || eventData.moveDir == MoveDirection.Right) && Usable)
            {
                add(left ? -delta : delta);
                eventData.Use();
            }
            else
            {
                Navigate(eventData);
            }
        }
    }

    public class Button : Selectable, ISubmitHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnSubmit(BaseEventData eventData)
        {
            if (Usable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, ISubmitHandler
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool on;

        public bool isOn
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (Usable)
            {
                isOn = !on;
            }
        }
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        /// <summary>
        /// Nothing sets min, max or whole, so values clamp to 0..1 without rounding; Unity lets
        /// minValue, maxValue and wholeNumbers be set.
        /// </summary>
        float min, max = 1f, current;
        bool whole;

        public float value
        {
            get => current;
            set => Set(value);
        }

        void Set(float v)
        {
            v = v < min ? min : v > max ? max : v;
            if (whole)
            {
                v = MathF.Round(v);
            }
            if (v != current)
            {
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        public override void OnMove(AxisEventData eventData) => Step(eventData, whole ? 1f : (max - min) * 0.1f, d => Set(current + d));
    }

    public class Scrollbar : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;
        int steps;

        public int numberOfSteps
        {
            get => steps;
            set
            {
                steps = value;
                Set(current);
            }
        }

        public float value
        {
            get => current;
            set => Set(value);
        }

        void Set(float v)
        {
            v = v < 0f ? 0f : v > 1f ? 1f : v;
            if (steps > 1)
            {
                v = MathF.Round(v * (steps - 1)) / (steps - 1);
            }
            if (v != current)
            {
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Only Left and Right step the value, whatever the bar's direction; in Unity a vertical
        /// scrollbar steps on Up and Down.
        /// </summary>
        public override void OnMove(AxisEventData eventData) => Step(eventData, steps > 1 ? 1f / (steps - 1) : 0.1f, d => Set(current + d));
    }

    public class RawImage : UIBehaviour
    {
        public Texture texture;
        public Color color = Color.white;
    }
}
