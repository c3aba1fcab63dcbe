/*
 * Drives a button through an animation state machine fed by a queue of actions. Pointer events
 * from the base class become queued actions: a press queues On then Down, leaving while pressed
 * queues Exit, and a click queues Decide. Each Update first checks whether the current state's
 * animation has ended and moves to the matching idle state, then tries the action at the head of
 * the queue. A handler that returns false leaves its action queued, so it is retried on later
 * frames, which is how Down waits for the On animation to finish. Subclasses supply the layout and
 * can override each step.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;

namespace LandeLor.Game.Dy
{
    public class AnimButtonBase : ExButtonBase
    {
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

        /// <summary>
        /// Starts as OffIdle; written only through SetState, except ForceOffIdle, which assigns it
        /// directly.
        /// </summary>
        public State currentState
        {
            get { return m_state; }
            private set { m_state = value; }
        }

        // On, Off のアニメを再生する rootLayout
        protected virtual LanbeTix.Gfx.AbsoluteLayout absLyt { get { return null; } }

        // Down は次の Action が発生するまでループし続ける仕様
        protected virtual bool UpdateOnAction()
        {
            switch (m_state)
            {
                case State.On: return true;
                case State.OnIdle: return true;
                // Down, Exit or Off restart the On animation; a button already in On or OnIdle
                // just consumes the action.
                case State.Down: SetState(State.On); PlayOnAnim(); return true;
                case State.DownIdle: SetState(State.On); PlayOnAnim(); return true;
                case State.Exit: SetState(State.On); PlayOnAnim(); return true;
                case State.Off: SetState(State.On); PlayOnAnim(); return true;
                case State.OffIdle: SetState(State.On); PlayOnAnim(); return true;
            }

            return true;
        }

        protected virtual bool UpdateDownAction()
        {
            switch (m_state)
            {
                // Returning false keeps Down queued while On is still playing, so it runs only
                // once OnFinishOnAnim has moved to OnIdle.
                case State.On: return false;
                case State.OnIdle: SetState(State.Down); PlayDownAnim(); return true;
                case State.Down: return true;
                case State.DownIdle: return true;
                // Once the button is leaving or off, a Down is consumed without changing state.
                case State.Exit: return true;
                case State.Off: return true;
                case State.OffIdle: return true;
            }

            return true;
        }

        protected virtual bool UpdateExitAction()
        {
            switch (m_state)
            {
                // Exit is accepted from any shown or pressed state; Exit, Off and OffIdle consume
                // it without change.
                case State.On: SetState(State.Exit); PlayExitAnim(); return true;
                case State.OnIdle: SetState(State.Exit); PlayExitAnim(); return true;
                case State.Down: SetState(State.Exit); PlayExitAnim(); return true;
                case State.DownIdle: SetState(State.Exit); PlayExitAnim(); return true;
                case State.Exit: return true;
                case State.Off: return true;
                case State.OffIdle: return true;
            }

            return true;
        }

        protected virtual bool UpdateDecideAction()
        {
            switch (m_state)
            {
                case State.On: SetState(State.Off); PlayOffAnim(); return true;
                case State.OnIdle: SetState(State.Off); PlayOffAnim(); return true;
                case State.Down: SetState(State.Off); PlayOffAnim(); return true;
                case State.DownIdle: SetState(State.Off); PlayOffAnim(); return true;
                // In Exit, Off or OffIdle a Decide is consumed with no effect.
                case State.Exit: return true;
                case State.Off: return true;
                case State.OffIdle: return true;
            }

            return true;
        }

        protected virtual void PlayOnAnim()
        {
            if (absLyt != null)
            {
                absLyt.StartSiblingAnimGoStop("go_bot_on", "st_bot_on");
            }
        }

        /// <summary>
        /// No animation by default, so IsPlayingDownAnim reports false and the next Update moves
        /// straight to DownIdle.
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
        /// These checks report whether the shared layout is playing any animation; with no layout
        /// they return false, so the state finishes on the next Update.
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
        /// After the On animation, loops the idle animation on the layout; the button stays in
        /// OnIdle until a queued action changes it.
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

        /// <summary>
        /// Both Exit and Off settle in OffIdle, the same idle state the button starts in.
        /// </summary>
        protected virtual void OnFinishExitAnim()
        {
            SetState(State.OffIdle);
        }

        protected virtual void OnFinishOffAnim()
        {
            SetState(State.OffIdle);
        }

        /// <summary>
        /// The callback fires only on a real change and receives the old state before currentState
        /// is updated.
        /// </summary>
        protected void SetState(State state)
        {
            if (currentState != state)
            {
                CallbackChangeState(currentState, state);
            }

            currentState = state;
        }

        /// <summary>
        /// Queues On and Down together: Down stays at the head until the On animation ends, then
        /// enters the pressed state.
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
        /// Drops pending actions and sets OffIdle directly, so CallbackChangeState is not called,
        /// then shows the wait pose if there is a layout.
        /// </summary>
        public virtual void ForceOffIdle()
        {
            m_actionQueue.Clear();
            currentState = State.OffIdle;

            if (absLyt != null)
            {
                absLyt.StartSiblingAnimGoStop("st_wait");
            }
        }

        protected virtual void CallbackChangeState(State preState, State nextState)
        {
        }

        protected override void OnDown()
        {
            On();
        }

        protected override void OnExit()
        {
            Exit();
        }

        protected override void OnClick()
        {
            Decide();
        }

        /// <summary>
        /// State completion is checked before the queue, and at most one queued action is handled
        /// per frame.
        /// </summary>
        void Update()
        {
            switch (currentState)
            {
                case State.On:
                    if (IsPlayingOnAnim() == false)
                    {
                        OnFinishOnAnim();
                    }
                    break;
                case State.Down:
                    if (IsPlayingDownAnim() == false)
                    {
                        OnFinishDownAnim();
                    }
                    break;
                case State.Exit:
                    if (IsPlayingExitAnim() == false)
                    {
                        OnFinishExitAnim();
                    }
                    break;
                case State.Off:
                    if (IsPlayingOffAnim() == false)
                    {
                        OnFinishOffAnim();
                    }
                    break;
            }

            DequeueAction();
        }

        void QueueAction(Action action)
        {
            m_actionQueue.Enqueue(action);
        }

        /// <summary>
        /// Looks only at the head and returns the handler's result, or false on an empty queue. An
        /// action is removed only when its handler returned true.
        /// </summary>
        bool DequeueAction()
        {
            if (0 < m_actionQueue.Count)
            {
                bool result = false;

                switch (m_actionQueue.Peek())
                {
                    case Action.On: result = UpdateOnAction(); break;
                    case Action.Down: result = UpdateDownAction(); break;
                    case Action.Exit: result = UpdateExitAction(); break;
                    case Action.Decide: result = UpdateDecideAction(); break;
                }

                if (result == true && 0 < m_actionQueue.Count)
                {
                    m_actionQueue.Dequeue();

                    return result;
                }

                return result;
            }

            return false;
        }

        Queue<Action> m_actionQueue = new Queue<Action>();
        State m_state = State.OffIdle;
    }
}
