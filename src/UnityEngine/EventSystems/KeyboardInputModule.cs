/*
 * Drives UI navigation from player 0's Rewired actions. Each frame Process sends an update event,
 * then a move event, then submit or cancel to the selected object, stopping at the first one that
 * is used. Moves are throttled twice: m_NextAction spaces them by 1/inputActionsPerSecond, and the
 * canMove latch blocks repeats until both axes read zero or InputAxisDelay ends. allowInput gates
 * submit, cancel and the snapping of the move vector.
 */
using UnityEngine;
using System.Collections;
using Rewired;
 
namespace UnityEngine.EventSystems
{
    [AddComponentMenu("Event/Keyboard Input Module")]
    public class KeyboardInputModule : PointerInputModule
    {
        private enum InputMode
        {
            Mouse,
            Buttons
        }
 
        /// <summary>
        /// Unscaled time after which a held direction may send another move; a fresh press of
        /// either axis action passes before then.
        /// </summary>
        private float m_NextAction;
 
        private KeyboardInputModule.InputMode m_CurrentInputMode = KeyboardInputModule.InputMode.Buttons;
        [SerializeField]
        private bool m_AllowActivationOnMobileDevice;

		/// <summary>
		/// When false, submit and cancel are ignored and the move vector is sent unsnapped.
		/// </summary>
		public bool allowInput = true;
 
        [SerializeField]
        private string m_HorizontalAxis = "Horizontal";
        [SerializeField]
        private string m_VerticalAxis = "Vertical";
 
        [SerializeField]
        private string m_SubmitButton = "Accelerate";
        [SerializeField]
        private string m_CancelButton = "Reverse";
        /// <summary>
        /// Moves are spaced by 1 divided by this value, so 30 gives about 0.033 seconds.
        /// </summary>
        [SerializeField]
        private float m_InputActionsPerSecond = 30;
        /// <summary>
        /// Seconds after a sent move before canMove reopens while a direction is held.
        /// </summary>
        [SerializeField]
        private float m_AnalogInputDelay = 0.3f;
        /// <summary>
        /// Axis magnitude above which a raw value snaps to -1 or 1.
        /// </summary>
        [SerializeField]
        private float m_AnalogThreshold = 0.3f;

		/// <summary>
		/// Latch cleared by each sent move and reopened when both raw axes read exactly zero or
		/// when InputAxisDelay finishes.
		/// </summary>
		private bool canMove = true;
		private IEnumerator inputAxisDelay;
 
        protected KeyboardInputModule()
        {
        }
 
        public bool allowActivationOnMobileDevice
        {
            get
            {
                return this.m_AllowActivationOnMobileDevice;
            }
            set
            {
                this.m_AllowActivationOnMobileDevice = value;
            }
        }
 
        public float inputActionsPerSecond
        {
            get
            {
                return this.m_InputActionsPerSecond;
            }
            set
            {
                this.m_InputActionsPerSecond = value;
            }
        }
 
        public string horizontalAxis
        {
            get
            {
                return this.m_HorizontalAxis;
            }
            set
            {
                this.m_HorizontalAxis = value;
            }
        }
 
        public string verticalAxis
        {
            get
            {
                return this.m_VerticalAxis;
            }
            set
            {
                this.m_VerticalAxis = value;
            }
        }


 
        public string submitButton
        {
            get
            {
                return this.m_SubmitButton;
            }
            set
            {
                this.m_SubmitButton = value;
            }
        }
 
        public string cancelButton
        {
            get
            {
                return this.m_CancelButton;
            }
            set
            {
                this.m_CancelButton = value;
            }
        }
 
        public override bool IsModuleSupported()
        {
            return this.m_AllowActivationOnMobileDevice || !Application.isMobilePlatform;
        }
 
        public override bool ShouldActivateModule()
        {
            if (!base.ShouldActivateModule())
            {
                return false;
            }
            // Activates on a submit or cancel press this frame, or when either raw axis is not
            // approximately zero.
            bool shouldActivate = ReInput.players.GetPlayer (0).GetButtonDown (this.m_SubmitButton);
            shouldActivate |= ReInput.players.GetPlayer (0).GetButtonDown (this.m_CancelButton);
            shouldActivate |= !Mathf.Approximately (ReInput.players.GetPlayer (0).GetAxisRaw (this.m_HorizontalAxis), 0f);
            return shouldActivate | !Mathf.Approximately (ReInput.players.GetPlayer (0).GetAxisRaw (this.m_VerticalAxis), 0f);
        }
 
        public override void ActivateModule()
        {
            base.ActivateModule();
            GameObject gameObject = base.eventSystem.currentSelectedGameObject;
            if (gameObject == null)
            {
                gameObject = base.eventSystem.lastSelectedGameObject;
            }
            if (gameObject == null)
            {
                gameObject = base.eventSystem.firstSelectedGameObject;
            }
            // Clearing the selection first makes the EventSystem send deselect and select events
            // even when the same object is chosen again.
            base.eventSystem.SetSelectedGameObject(null, this.GetBaseEventData());
            base.eventSystem.SetSelectedGameObject(gameObject, this.GetBaseEventData());
        }
 
        public override void DeactivateModule()
        {
            base.DeactivateModule();
            base.ClearSelection();
        }
 
        public override void Process()
        {
            // A used update event skips the move and submit steps for this frame, and a used move
            // skips submit.
            bool usedEvent = this.SendUpdateEventToSelectedObject();
            if (!usedEvent)
            {
                usedEvent |= this.SendMoveEventToSelectedObject();
            }
            if (!usedEvent)
            {
                this.SendSubmitEventToSelectedObject();
            }
        }
 
        private bool SendSubmitEventToSelectedObject()
        {
            if (base.eventSystem.currentSelectedGameObject == null || m_CurrentInputMode != KeyboardInputModule.InputMode.Buttons)
            {
                return false;
            }
            BaseEventData eventData = this.GetBaseEventData();
            // Submit and cancel share one event data, so both can fire in the same frame and
            // either one marks it used.
            if (ReInput.players.GetPlayer (0).GetButtonDown (this.m_SubmitButton) && allowInput)
            {
                ExecuteEvents.Execute<ISubmitHandler>(base.eventSystem.currentSelectedGameObject, eventData, ExecuteEvents.submitHandler);
            }
            if(ReInput.players.GetPlayer (0).GetButtonDown (this.m_CancelButton) && allowInput)
            {
                ExecuteEvents.Execute<ICancelHandler>(base.eventSystem.currentSelectedGameObject, eventData, ExecuteEvents.cancelHandler);
            }

			return eventData.used;
        }
 
        private bool AllowMoveEventProcessing(float time)
        {
            // Axis action names are read as buttons here, so a fresh press passes at once while a
            // held one waits for m_NextAction.
            bool allow = ReInput.players.GetPlayer (0).GetButtonDown (this.m_HorizontalAxis);
            allow |= ReInput.players.GetPlayer (0).GetButtonDown (this.m_VerticalAxis);
            return allow | time > this.m_NextAction;
        }

		private Vector2 GetRawMoveVector()
		{
			Vector2 move = Vector2.zero;
			move.x = ReInput.players.GetPlayer (0).GetAxisRaw (this.m_HorizontalAxis);
			move.y = ReInput.players.GetPlayer (0).GetAxisRaw (this.m_VerticalAxis);

			if(allowInput)
			{
				// Each axis snaps to -1, 0 or 1: with a threshold of 0.3, 0.5 becomes 1 and -0.2
				// becomes 0, while exactly ±0.3 matches no branch and stays as read.
				if (move.x < -m_AnalogThreshold)
				{
					move.x = -1f;
				}
				if (move.x > m_AnalogThreshold)
				{
					move.x = 1f;
				}
				if(move.x > -m_AnalogThreshold && move.x < m_AnalogThreshold)
				{
					move.x = 0f;
				}
				
				if (move.y < -m_AnalogThreshold)
				{
					move.y = -1f;
				}
				if (move.y > m_AnalogThreshold)
				{
					move.y = 1f;
				}
				if(move.y > -m_AnalogThreshold && move.y < m_AnalogThreshold)
				{
					move.y = 0f;
				}
			}
			return move;
		}
 
        private bool SendMoveEventToSelectedObject()
        {
            float unscaledTime = Time.unscaledTime;

			// Reopens the latch only when both axes read exactly zero, so a stick resting slightly
			// off-center waits for InputAxisDelay instead.
			if(!canMove && ReInput.players.GetPlayer(0).GetAxisRaw(m_HorizontalAxis) == 0 && ReInput.players.GetPlayer(0).GetAxisRaw(m_VerticalAxis) == 0)
			{
				canMove = true;
			}

			if (!AllowMoveEventProcessing(unscaledTime) || !canMove)
            {
                return false;
            }
			
			Vector2 movementVector = GetRawMoveVector();
            // The 0.6 dead zone applies to the move direction: snapped values of ±1 always clear
            // it, while vectors shorter than 0.6 give no direction.
            AxisEventData axisEventData = this.GetAxisEventData(movementVector.x, movementVector.y, 0.6f);
			// A zero vector sends nothing and leaves the latch open, but m_NextAction is still
			// advanced below.
			if (!Mathf.Approximately (axisEventData.moveVector.x, 0f) || !Mathf.Approximately (axisEventData.moveVector.y, 0f))
            {
                if (m_CurrentInputMode != KeyboardInputModule.InputMode.Buttons)
                {
                    m_CurrentInputMode = KeyboardInputModule.InputMode.Buttons;
                    // ResetSelection always returns true, so the first move after leaving another
                    // mode only reselects the last object and sends no move event.
                    if (this.ResetSelection())
                    {
                        this.m_NextAction = unscaledTime + 1f / this.m_InputActionsPerSecond;
                        return true;
                    }
                }

				ExecuteEvents.Execute<IMoveHandler>(base.eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);

				// Closes the latch so a held direction repeats only after m_AnalogInputDelay, not
				// every 1/inputActionsPerSecond.
				canMove = false;
				// A delay still running from an earlier move is stopped, so only the latest one
				// gives the next move back.
				if (inputAxisDelay != null)
				{
					StopCoroutine(inputAxisDelay);
				}
				inputAxisDelay = InputAxisDelay();
				StartCoroutine(inputAxisDelay);
            }

            // With 30 actions per second at time 10.0, the next timed move is allowed after about
            // 10.033.
            this.m_NextAction = unscaledTime + 1f / this.m_InputActionsPerSecond;
            return axisEventData.used;
        }
 
        private bool ResetSelection()
        {
            BaseEventData baseEventData = this.GetBaseEventData();
            // Going through null forces deselect and select events on the last selected object.
            base.eventSystem.SetSelectedGameObject(null, baseEventData);
            GameObject lastSelectedGameObject = base.eventSystem.lastSelectedGameObject;
            base.eventSystem.SetSelectedGameObject(lastSelectedGameObject, baseEventData);
            return true;
        }
 
        private bool SendUpdateEventToSelectedObject()
        {
            if (base.eventSystem.currentSelectedGameObject == null)
            {
                return false;
            }
            BaseEventData baseEventData = this.GetBaseEventData();
            // Lets the selected object, such as an input field, handle its per-frame update; if it
            // uses the event, no move or submit runs this frame.
            ExecuteEvents.Execute<IUpdateSelectedHandler>(base.eventSystem.currentSelectedGameObject, baseEventData, ExecuteEvents.updateSelectedHandler);
            return baseEventData.used;
        }


 
 		private IEnumerator InputAxisDelay()
		{
			// Waits on unscaled time like the rest of the module, so held-stick repeats go on at
			// Time.timeScale 0.
			float end = Time.unscaledTime + m_AnalogInputDelay;
			// With the default 0.3 seconds, a held stick sends a move roughly every 0.3 seconds
			// plus at most one frame.
			while (Time.unscaledTime < end)
			{
				yield return null;
			}
			canMove = true;
		}

    }
}
