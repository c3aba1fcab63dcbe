/*
 * Base for menu and system windows that Open and Close run as coroutines. Each coroutine switches
 * off the touch apply flag, sets the visibility and transition flags, and registers or unregisters
 * the window with WindowManager. Each also gets or frees a menu mask from TransitionManager, moves
 * the window under an attach parent, and awaits the subclass hooks Co_Open and Co_Close. The touch
 * apply flag is switched back on only after onOpened or onClosed has run. While enabled, the
 * window listens to UITouchManager and can close itself when a tap lands outside it. The protected
 * Co_*View helpers await a UIObject's setup, clear and transition steps.
 */
using System;
using System.Collections;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
    public class WindowBase : LayoutUGUIScriptBase, IUITouchListener
    {
        public enum WindowType
        {
            System,
            Menu,
        }

        public UIAssetManager.Type assetType = UIAssetManager.Type.UNDEFINED;
        /// <summary>
        /// CloseOwn passes this value to WindowManager.Close. It starts at -1 until something
        /// assigns it.
        /// </summary>
        public int id = -1;
        public System.Action onOpened { get; set; }
        public System.Action onClosed { get; set; }

        /// <summary>
        /// isVisible is true from the start of Co_OpenImp until the very end of Co_CloseImp.
        /// isAppearing and isLeaving cover only the open and close coroutines, and CallbackTouch
        /// ignores touches while either is set.
        /// </summary>
        public bool isVisible { get; private set; }
        public bool isAppearing { get; private set; }
        public bool isLeaving { get; private set; }
        public bool isTransition { get { return isAppearing || isLeaving; } }

        public virtual WindowBase.WindowType windowType { get { return WindowType.Menu; } }

        /// <summary>
        /// When true, Co_OpenImp waits for a free mask before it builds the hierarchy. Set it
        /// before calling Open, as TreasureWindow does in OnEnable.
        /// </summary>
        private bool m_isUseMask = true;
        public bool isUseMask
        {
            get { return m_isUseMask; }
            set { m_isUseMask = value; }
        }

        /// <summary>
        /// Enables the tap-outside-to-close handling in CallbackTouch. It is off by default.
        /// </summary>
        private bool m_isCloseOutOfRange = false;
        public bool isCloseOutOfRange
        {
            get { return m_isCloseOutOfRange; }
            set { m_isCloseOutOfRange = value; }
        }

        private GameSound.SeID m_openSE = GameSound.SeID.None;
        public GameSound.SeID openSE
        {
            get { return m_openSE; }
            set { m_openSE = value; }
        }

        /// <summary>
        /// Holds a mask only between the open and close of one cycle. Co_CloseImp frees it and
        /// resets it to null, so the next Open fetches a new one.
        /// </summary>
        protected CmnMenuMask mask { get; private set; }

        private Camera m_renderCam;
        /// <summary>
        /// Set through SetAttachObj. The window and its mask are reparented under it, and its
        /// active state follows whether any window is visible.
        /// </summary>
        private Transform m_attachParent { get; set; }

        /// <summary>
        /// Both methods only start the coroutine and return at once. Callers that need the result
        /// wait on onOpened or onClosed, or poll isTransition.
        /// </summary>
        public void Open() { StartCoroutine(Co_OpenImp()); }
        public void Close() { StartCoroutine(Co_CloseImp()); }

        //Monobehaviour
        protected virtual void Update()
        {
        }
        protected virtual void OnEnable()
        {
            // The window receives CallbackTouch only while enabled. Overrides must call base so
            // that registration and unregistration stay paired.
            SingletonBehaviour<UITouchManager>.Instance.RegistListener(this);
        }
        protected virtual void OnDisable()
        {
            SingletonBehaviour<UITouchManager>.Instance.UnregistListener(this);
        }

        /// <summary>
        /// Subclass animation hooks. Co_OpenImp and Co_CloseImp yield on them, so the mask wait and
        /// the callbacks run only after the hook's coroutine finishes.
        /// </summary>
        protected virtual IEnumerator Co_Open() { yield break; }
        protected virtual IEnumerator Co_Close() { yield break; }


        //private
        private IEnumerator Co_OpenImp()
        {
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ApplyFlag.GreeTouch, false);
            isVisible = true;
            isAppearing = true;
            isLeaving = false;

            // Registering before UpdateValidRenderObj lets isAnyVisible count this window, so the
            // attach parent and camera are activated for it.
            SingletonMonoBehaviour<WindowManager>.Instance.Regist(this);
            UpdateValidRenderObj();
            if (isUseMask)
            {
                // The mask may arrive on a later frame, so the loop below polls each frame until
                // the callback assigns it.
                TransitionManager.GetUnuseMenuMask((_mask) => 
                {
                    mask = _mask;
                });
                while (mask == null)
                {
                    yield return null;
                }
            }

            // Runs after the mask is obtained, so the mask is parented before the window and the
            // window ends up as the later sibling.
            SetupHierarchy();

            if (mask != null)
            {
                mask.AppearMain();
            }
            if (openSE != GameSound.SeID.None)
            {
                GameSound.PlaySE(openSE);
            }

            yield return StartCoroutine(Co_Open());

            // The do-while yields at least one frame after AppearMain before it first reads
            // isPlayTransition.
            if (mask != null)
            {
                do
                {
                    yield return null;
                } while (mask.isPlayTransition);
            }

            // onOpened runs while isAppearing is still true, so isTransition still reads true
            // inside the callback.
            if (onOpened != null)
            {
                onOpened();
            }

            isAppearing = false;
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ApplyFlag.GreeTouch, true);
        }

        /// <summary> 自身の破棄依頼. </summary>
        public void CloseOwn()
        {
            SingletonMonoBehaviour<WindowManager>.Instance.Close(id);
        }

        private IEnumerator Co_CloseImp()
        {
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ApplyFlag.GreeTouch, false);
            isLeaving = true;
            isAppearing = false;

            // LeaveMain starts before the subclass Co_Close, so the mask's leave transition and
            // the subclass's close run at the same time.
            if (mask != null)
            {
                mask.LeaveMain();
            }

            yield return StartCoroutine(Co_Close());

            if (mask != null)
            {
                do
                {
                    yield return null;
                } while (mask.isPlayTransition);
                // The mask is returned only after its leave transition ends. Clearing the field
                // keeps a later Open from skipping its wait and reusing the freed mask.
                TransitionManager.FreeMenuMask(mask);
                mask = null;
            }

            // onClosed runs while the window is still registered and isVisible is true.
            // Unregistering afterwards lets UpdateValidRenderObj turn off the attach parent and
            // camera once no window is visible.
            if (onClosed != null)
            {
                onClosed();
            }
            SingletonMonoBehaviour<WindowManager>.Instance.Unregist(this);
            UpdateValidRenderObj();
            isLeaving = false;
            isVisible = false;
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ApplyFlag.GreeTouch, true);
        }
        /// <summary>
        /// Does nothing without an attach parent. Example: a parent with children A and B ends up
        /// ordered A, B, mask, window, which puts the window after its mask.
        /// </summary>
        private void SetupHierarchy()
        {
            if (m_attachParent != null)
            {
                if (mask != null)
                {
                    mask.transform.SetParent(m_attachParent, false);
                    mask.transform.SetSiblingIndex(m_attachParent.childCount - 1);
                }
                transform.SetParent(m_attachParent, false);
                transform.SetSiblingIndex(m_attachParent.childCount - 1);
            }
        }
        /// <summary>
        /// The attach parent and the render camera are switched together, from WindowManager's
        /// isAnyVisible. This runs after Regist and after Unregist so that it sees the current
        /// count.
        /// </summary>
        private void UpdateValidRenderObj()
        {
            bool valid = SingletonMonoBehaviour<WindowManager>.Instance.isAnyVisible;
            if (m_attachParent != null)
            {
                m_attachParent.gameObject.SetActive(valid);
            }
            if (m_renderCam != null)
            {
                m_renderCam.gameObject.SetActive(valid);
            }
        }


        //////get/set
        public void SetAttachObj(Transform _parent, Camera _cam = null)
        {
            // Must be called before Open for SetupHierarchy to reparent anything. The camera is
            // optional.
            m_attachParent = _parent;
            m_renderCam = _cam;
        }

        //////callback/interface
        public virtual void CallbackTouch(UITouchManager.State _state, TouchInfo _touchInfo, System.Collections.Generic.List<GameObject> _results)
        {
            // Only the current window of WindowManager reacts, and only when it has the flag set,
            // is visible and is not in transition.
            if (!isCloseOutOfRange)
            {
                return;
            }
            if (SingletonMonoBehaviour<WindowManager>.Instance.currentWindow != this)
            {
                return;
            }
            if (!isVisible || isTransition)
            {
                return;
            }

            // On touch End, the code checks the latest begin and end hit lists for any object that
            // DyUtility.IsExistHierarchy matches against this window's transform. Example: a press
            // that starts on a button inside the window and ends outside it sets isBegin, so the
            // window stays open. A tap that starts and ends elsewhere sets neither flag and calls
            // CloseOwn.
            if (_state == UITouchManager.State.End)
            {
                bool isBegin = false;
                bool isEnd = false;
                for (int i = 0; i < SingletonBehaviour<UITouchManager>.Instance.latestBeginList.Count; ++i)
                {
                    Transform t = SingletonBehaviour<UITouchManager>.Instance.latestBeginList[i].transform;
                    if (DyUtility.IsExistHierarchy(this.transform, t))
                    {
                        isBegin = true;
                        break;
                    }
                }
                for (int i = 0; i < SingletonBehaviour<UITouchManager>.Instance.latestEndList.Count; ++i)
                {
                    Transform t = SingletonBehaviour<UITouchManager>.Instance.latestEndList[i].transform;
                    if (DyUtility.IsExistHierarchy(this.transform, t))
                    {
                        isEnd = true;
                        break;
                    }
                }

                if (!isBegin && !isEnd)
                {
                    CloseOwn();
                }
            }
        }

        /// <summary>
        /// A null view ends at once. A view that is not ready is first set up with null and waited
        /// on. Then Restart runs and the coroutine waits until doRefreshing clears.
        /// </summary>
        protected virtual IEnumerator Co_RestartView(LandeLor.Game.Dy.UIObject _view)
        {
            if (_view == null) { yield break; }
            if (!_view.isReady)
            {
                _view.Setup(null);
                while(!_view.isReady)
                {
                    yield return null;
                }
            }

            _view.Restart();
            while (_view.doRefreshing)
            {
                yield return null;
            }
        }
        /// <summary>
        /// Starts the view's clear and yields each frame until doRefreshing turns false.
        /// </summary>
        protected virtual IEnumerator Co_ClearView(LandeLor.Game.Dy.UIObject _view)
        {
            if (_view == null) { yield break; }
            _view.Clear();
            while (_view.doRefreshing)
            {
                yield return null;
            }
        }
        /// <summary>
        /// Plays the main appear transition, then the sub one, waiting for each to finish before
        /// the next starts.
        /// </summary>
        protected virtual IEnumerator Co_AppearView(LandeLor.Game.Dy.UIObject _view)
        {
            if (_view == null) { yield break; }
            _view.AppearMain();
            while (_view.isPlayTransition)
            {
                yield return null;
            }
            _view.AppearSub();
            while (_view.isPlayTransition)
            {
                yield return null;
            }
        }
        /// <summary>
        /// Runs the reverse of Co_AppearView: the sub part leaves first, then the main part.
        /// </summary>
        protected virtual IEnumerator Co_LeaveView(LandeLor.Game.Dy.UIObject _view)
        {
            if (_view == null) { yield break; }
            _view.LeaveSub();
            while (_view.isPlayTransition)
            {
                yield return null;
            }
            _view.LeaveMain();
            while (_view.isPlayTransition)
            {
                yield return null;
            }
        }
    }
}
