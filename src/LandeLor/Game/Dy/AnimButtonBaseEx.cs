/*
 * Runs an animated button as a state machine fed by a queue of actions. Touch events go to the
 * AnimButtonManager singleton, which calls back On, Exit or Decide on the focused button, and
 * these calls only enqueue actions. Each Update first checks whether the current transition
 * animation has ended and moves to the matching idle state. It then offers the head of the queue
 * to its handler. A handler returning false leaves the action queued for a later frame, so actions
 * run in order and wait for animations. An accepted Decide also plays the decide sound effect.
 */
namespace LandeLor.Game.Dy
{
	public class AnimButtonBaseEx : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		/// <summary>
		/// On, Down, Exit and Off are transition states that wait for an animation; Update moves On
		/// to OnIdle, Down to DownIdle, and both Exit and Off to OffIdle once the matching
		/// IsPlaying check returns false.
		/// </summary>
		public enum State
		{
			On,
			OnIdle,
			Exit,
			Down,
			DownIdle,
			Off,
			OffIdle
		}

		public enum Action
		{
			Ilegal,
			On,
			Down,
			Exit,
			Decide
		}

		[UnityEngine.SerializeField]
		protected UnityEngine.Transform m_animTarget;

		[UnityEngine.SerializeField]
		protected UnityEngine.Transform m_hitTarget;

		protected LanbeTix.Gfx.AbsoluteLayout m_absLyt;

		protected LanbeTix.Gfx.ViewBase m_view;

		protected NotifyButton m_notifyButton;

		/// <summary>
		/// Pending actions in call order; the head stays queued until its Update*Action handler
		/// returns true, so a rejected action blocks everything behind it.
		/// </summary>
		protected System.Collections.Generic.Queue<Action> m_actionQueue = new System.Collections.Generic.Queue<Action>();

		/// <summary>
		/// Starts at rest, so only an On action can begin an interaction.
		/// </summary>
		protected State m_state = State.OffIdle;

		[UnityEngine.SerializeField]
		private LandeLor.Game.Common.GameSound.SeID m_decideSE = LandeLor.Game.Common.GameSound.SeID.Menu_CommonSelect;

		[UnityEngine.SerializeField]
		protected int m_touchLayer = 1;

		public State currentState
		{
			get
			{
				return m_state;
			}
		}

		public LandeLor.Game.Common.GameSound.SeID decideSE
		{
			get
			{
				return m_decideSE;
			}
			set
			{
				m_decideSE = value;
			}
		}

		public UnityEngine.Transform animTarget
		{
			get
			{
				return m_animTarget;
			}
		}

		public UnityEngine.Transform hitTarget
		{
			get
			{
				return m_hitTarget;
			}
		}

		public LanbeTix.Gfx.AbsoluteLayout absLyt
		{
			get
			{
				return m_absLyt;
			}
		}

		public LanbeTix.Gfx.ViewBase view
		{
			get
			{
				return m_view;
			}
		}

		/// <summary>
		/// Looked up lazily on hitTarget and cached once found; stays null while hitTarget is unset
		/// or has no NotifyButton.
		/// </summary>
		public NotifyButton notifyButton
		{
			get
			{
				if ((UnityEngine.Object)m_notifyButton == (UnityEngine.Object)null && (UnityEngine.Object)m_hitTarget != (UnityEngine.Object)null)
				{
					m_notifyButton = m_hitTarget.GetComponent<NotifyButton>();
				}
				return m_notifyButton;
			}
		}

		public System.Action<State, State> onChangeState
		{
			get;
			set;
		}

		/// <summary>
		/// The setter also pushes the value to the NotifyButton when one exists; OnEnable pushes it
		/// again for values set only in the inspector.
		/// </summary>
		public virtual int touchLayer
		{
			get
			{
				return m_touchLayer;
			}
			set
			{
				m_touchLayer = value;
				if ((UnityEngine.Object)notifyButton != (UnityEngine.Object)null)
				{
					notifyButton.touchLayer = m_touchLayer;
				}
			}
		}

		protected virtual void OnEnable()
		{
			if ((UnityEngine.Object)notifyButton != (UnityEngine.Object)null)
			{
				notifyButton.touchLayer = touchLayer;
			}
		}

		public void SetEnableTouch(bool isEnable)
		{
			if ((UnityEngine.Object)notifyButton != (UnityEngine.Object)null)
			{
				notifyButton.enableTouch = isEnable;
			}
		}

		public bool IsEnableTouch
		{
			get
			{
				if ((UnityEngine.Object)notifyButton != (UnityEngine.Object)null)
				{
					return notifyButton.enableTouch;
				}
				return false;
			}
		}

		public virtual void SetVisible(bool _visible)
		{
			if (view != null)
			{
				view.enabled = _visible;
			}
		}

		/// <summary>
		/// The runtime is taken from this object or its nearest parent. absLyt is the view for
		/// animTarget and is null when that view is not an AbsoluteLayout; every animation call
		/// below checks for null. The st_wait pose is started as the resting look, and the method
		/// returns true whether or not anything was found.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			LanbeTix.Gfx.LayoutUGUIRuntime layoutUGUIRuntime = GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
			if ((UnityEngine.Object)layoutUGUIRuntime == (UnityEngine.Object)null)
			{
				layoutUGUIRuntime = LanbeTix.Gfx.LayoutUGUIUtility.GetParentRuntime(base.transform as UnityEngine.RectTransform);
			}
			if ((UnityEngine.Object)layoutUGUIRuntime != (UnityEngine.Object)null)
			{
				m_absLyt = (layoutUGUIRuntime.FindViewBase(m_animTarget as UnityEngine.RectTransform) as LanbeTix.Gfx.AbsoluteLayout);
			}
			if ((UnityEngine.Object)layoutUGUIRuntime != (UnityEngine.Object)null)
			{
				m_view = layoutUGUIRuntime.FindViewBase(base.transform as UnityEngine.RectTransform);
			}
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("st_wait");
			}
			return true;
		}

		/// <summary>
		/// Only OffIdle starts the On animation; in every other state the action is consumed with
		/// no effect.
		/// </summary>
		protected virtual bool UpdateOnAction()
		{
			switch (m_state)
			{
			default:
				return true;
			case State.On:
			case State.OnIdle:
			case State.Down:
			case State.DownIdle:
			case State.Exit:
			case State.Off:
				return true;
			case State.OffIdle:
				SetState(State.On);
				PlayOnAnim();
				return true;
			}
		}

		/// <summary>
		/// Returning false in On keeps Down queued until the On animation ends. Trace from OffIdle
		/// after On(): one frame consumes On and enters On; later frames leave Down waiting; when
		/// the animation stops, Update sets OnIdle and the same frame's Down moves to Down, which
		/// reaches DownIdle on the following frame.
		/// </summary>
		protected virtual bool UpdateDownAction()
		{
			switch (m_state)
			{
			default:
				return true;
			case State.On:
				return false;
			case State.OnIdle:
				SetState(State.Down);
				PlayDownAnim();
				return true;
			case State.Down:
			case State.DownIdle:
			case State.Exit:
			case State.Off:
			case State.OffIdle:
				return true;
			}
		}

		/// <summary>
		/// Any active state moves to Exit and plays the off animation; Exit, Off and OffIdle drop
		/// the action silently.
		/// </summary>
		protected virtual bool UpdateExitAction()
		{
			switch (m_state)
			{
			default:
				return true;
			case State.On:
			case State.OnIdle:
			case State.Down:
			case State.DownIdle:
				SetState(State.Exit);
				PlayExitAnim();
				return true;
			case State.Exit:
			case State.Off:
			case State.OffIdle:
				return true;
			}
		}

		/// <summary>
		/// Same source states as Exit, but plays the decide animation and moves to Off, whose
		/// finish also clears the queue.
		/// </summary>
		protected virtual bool UpdateDecideAction()
		{
			switch (m_state)
			{
			default:
				return true;
			case State.On:
			case State.OnIdle:
			case State.Down:
			case State.DownIdle:
				SetState(State.Off);
				PlayOffAnim();
				return true;
			case State.Exit:
			case State.Off:
			case State.OffIdle:
				return true;
			}
		}

		protected virtual void PlayOnAnim()
		{
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("go_bot_on", "st_bot_on");
			}
		}

		/// <summary>
		/// Has no animation, and IsPlayingDownAnim returns false, so Down becomes DownIdle on the
		/// next Update.
		/// </summary>
		protected virtual void PlayDownAnim()
		{
		}

		protected virtual void PlayExitAnim()
		{
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("go_bot_off", "st_bot_off");
			}
		}

		protected virtual void PlayOffAnim()
		{
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("go_bot_decide", "st_bot_decide");
			}
		}

		/// <summary>
		/// The On, Exit and Off checks all ask the same absLyt whether anything is playing; without
		/// absLyt each transition counts as finished on the next Update.
		/// </summary>
		protected virtual bool IsPlayingOnAnim()
		{
			return absLyt != null && absLyt.IsPlaying();
		}

		protected virtual bool IsPlayingDownAnim()
		{
			return false;
		}

		protected virtual bool IsPlayingExitAnim()
		{
			return absLyt != null && absLyt.IsPlaying();
		}

		protected virtual bool IsPlayingOffAnim()
		{
			return absLyt != null && absLyt.IsPlaying();
		}

		/// <summary>
		/// Starts a looping animation for the hover idle after entering OnIdle.
		/// </summary>
		protected virtual void OnFinishOnAnim()
		{
			SetState(State.OnIdle);
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimLoop("logo_bot", "loen_bot");
			}
		}

		protected virtual void OnFinishDownAnim()
		{
			SetState(State.DownIdle);
		}

		protected virtual void OnFinishExitAnim()
		{
			SetState(State.OffIdle);
		}

		/// <summary>
		/// Clearing the queue drops any action that arrived while the decide animation played, so
		/// the button returns to a clean OffIdle.
		/// </summary>
		protected virtual void OnFinishOffAnim()
		{
			SetState(State.OffIdle);
			m_actionQueue.Clear();
		}

		/// <summary>
		/// The callback runs before m_state changes, so inside it currentState still returns
		/// preState; setting the same state raises no callback.
		/// </summary>
		protected void SetState(State state)
		{
			if (currentState != state)
			{
				CallbackChangeState(currentState, state);
			}
			m_state = state;
		}

		/// <summary>
		/// Queues Down right behind On, so one press plays the On animation and then settles into
		/// Down after it finishes.
		/// </summary>
		public void On()
		{
			QueueAction(Action.On);
			QueueAction(Action.Down);
		}

		public void Down()
		{
			QueueAction(Action.Down);
		}

		public void Exit()
		{
			QueueAction(Action.Exit);
		}

		public void Decide()
		{
			QueueAction(Action.Decide);
		}

		/// <summary>
		/// Writes m_state directly, so onChangeState is not raised and any animation in progress is
		/// replaced by st_wait.
		/// </summary>
		public virtual void ForceOffIdle()
		{
			m_actionQueue.Clear();
			m_state = State.OffIdle;
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("st_wait");
			}
		}

		/// <summary>
		/// Leaves the state at OffIdle but shows the decide pose, so a later On starts from rest
		/// while the button looks chosen; no change callback is raised.
		/// </summary>
		public virtual void ForceDecideIdle()
		{
			m_actionQueue.Clear();
			m_state = State.OffIdle;
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("st_bot_decide");
			}
		}

		/// <summary>
		/// Only changes the pose; the state and the queue are left as they are.
		/// </summary>
		public virtual void SetImpossibleTouch()
		{
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("st_bot_imp", "st_bot_imp");
			}
		}

		protected virtual void CallbackChangeState(State preState, State nextState)
		{
			if (onChangeState != null)
			{
				onChangeState(preState, nextState);
			}
		}

		/// <summary>
		/// Forwards to the manager, which applies the event on its own Update and only to the
		/// single focused button.
		/// </summary>
		public virtual void OnDown(UnityEngine.EventSystems.BaseEventData eventData)
		{
			LanbeTix.SingletonBehaviour<AnimButtonManager>.Instance.OnDown(eventData, this);
		}

		public virtual void OnExit(UnityEngine.EventSystems.BaseEventData eventData)
		{
			LanbeTix.SingletonBehaviour<AnimButtonManager>.Instance.OnExit(eventData, this);
		}

		public virtual void OnClick(UnityEngine.EventSystems.BaseEventData eventData)
		{
			LanbeTix.SingletonBehaviour<AnimButtonManager>.Instance.OnClick(eventData, this);
		}

		/// <summary>
		/// The finish check runs before dequeuing, so an action blocked by a transition can proceed
		/// in the same frame that the transition ends. At most one action is handled per frame.
		/// </summary>
		protected virtual void Update()
		{
			switch (currentState)
			{
			case State.On:
				if (!IsPlayingOnAnim())
				{
					OnFinishOnAnim();
				}
				break;
			case State.Down:
				if (!IsPlayingDownAnim())
				{
					OnFinishDownAnim();
				}
				break;
			case State.Exit:
				if (!IsPlayingExitAnim())
				{
					OnFinishExitAnim();
				}
				break;
			case State.Off:
				if (!IsPlayingOffAnim())
				{
					OnFinishOffAnim();
				}
				break;
			}
			DequeueAction();
		}

		private void QueueAction(Action action)
		{
			m_actionQueue.Enqueue(action);
		}

		/// <summary>
		/// Returns whether the head action was accepted; with an empty queue it returns false and
		/// does nothing.
		/// </summary>
		private bool DequeueAction()
		{
			bool expectDecide = true;
			if (0 < m_actionQueue.Count)
			{
				bool isProcessed = false;
				bool isDecide = false;
				switch (m_actionQueue.Peek())
				{
				case Action.On:
					isProcessed = UpdateOnAction();
					break;
				case Action.Down:
					isProcessed = UpdateDownAction();
					break;
				case Action.Exit:
					isProcessed = UpdateExitAction();
					break;
				case Action.Decide:
					// Checked before UpdateDecideAction changes the state, so it is true only when
					// Decide is accepted from On, OnIdle, Down or DownIdle.
					isDecide = (m_state == State.On | m_state == State.OnIdle | m_state == State.Down | m_state == State.DownIdle);
					isProcessed = UpdateDecideAction();
					break;
				}
				if (isProcessed)
				{
					if (0 < m_actionQueue.Count)
					{
						m_actionQueue.Dequeue();
					}
					// expectDecide is true, so the sound plays only for an accepted Decide from an
					// active state, and never when decideSE is None.
					if (isDecide == expectDecide && decideSE != LandeLor.Game.Common.GameSound.SeID.None)
					{
						LandeLor.Game.Common.GameSound.PlaySE(decideSE, -1);
					}
				}
				return isProcessed;
			}
			return false;
		}
	}
}
