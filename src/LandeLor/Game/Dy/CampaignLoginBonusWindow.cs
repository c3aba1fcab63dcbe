/*
 * Runs the campaign login-bonus window. Co_Open prepares the view, gives it the data stored
 * earlier by SetCampaignData, plays both appear transitions and then starts Co_Execute. Co_Execute
 * waits a short delay, plays the view's get demo, shows the system popup with the first awarded
 * item and the message, and closes the window after a later tap. CallbackTouch and Co_Execute
 * share three flags: a touch end before the popup finishes sets m_isSkip to shorten the wait and
 * the demo. After m_isFinished is set, a touch end clears m_isExecuting instead, which releases
 * the final wait.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    public class CampaignLoginBonusWindow : WindowBase
    {
        [SerializeField]
        private CampaignLoginBonusWindowView   m_myView = null;
        /// <summary>
        /// Seconds of delay before the get demo starts; a skip tap ends it early.
        /// </summary>
        [SerializeField]
        private float                           m_demoStartWaitTime = 0.5f;

        /// <summary>
        /// Must be set by SetCampaignData before opening; Co_Execute reads getItemList[0], so the
        /// list needs at least one entry.
        /// </summary>
        private NetCampaignLoginBonusData       m_data;
        private bool                            m_isSkip = false;
        private bool                            m_isExecuting = false;
        private bool                            m_isFinished = false;

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            isCloseOutOfRange = true;

            return true;
        }

        public void SetCampaignData(NetCampaignLoginBonusData _data)
        {
            m_data = _data;
        }

        /// <summary>
        /// ウィンドウを開く
        /// </summary>
        protected override IEnumerator Co_Open()
        {
            // ビューを初期化
            if (m_myView.isReady == false)
            {
                // Setup runs only while the view is not yet ready; later opens reuse the prepared
                // view.
                m_myView.Setup(null);
                while (m_myView.isReady == false)
                {
                    yield return null;
                }
            }

            // Each step below polls a view flag once per frame, so reset, data set, rebuild, main
            // appear and sub appear run strictly in order.
            m_myView.Restart();
            while (m_myView.doRefreshing)
            {
                yield return null;
            }
            // データセット
            m_myView.SetCampaignData(m_data);
            m_myView.Rebuild();
            while (m_myView.isRefreshing_)
            {
                yield return null;
            }
            // アニメーション開始
            m_myView.AppearMain();
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }
            m_myView.AppearSub();
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }

            // Started as its own coroutine so Co_Open can finish while the demo and popup go on.
            StartCoroutine(Co_Execute());
        }

        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        protected override IEnumerator Co_Close()
        {
            // ビュー表示を終了
            m_myView.LeaveSub();
            // Closing undoes the opening in reverse order: sub view out, main view out, then
            // clear.
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }
            m_myView.LeaveMain();
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }
            m_myView.Clear();
            while (m_myView.doRefreshing)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 取得演出
        /// </summary>
        private IEnumerator Co_Execute()
        {
            m_isSkip = false;
            m_isFinished = false;
            m_isExecuting = true;

            // The do-while yields at least one frame before adding time; with a 0.5 second delay
            // at 60 frames per second that is about 30 frames.
            float delta = 0.0f;
            do
            {
                yield return null;
                delta += LanbeTix.TimeWrapper.deltaTime;
            } while (delta < m_demoStartWaitTime && m_isSkip == false);

            m_myView.StartGetDemo();

            // Once a skip is requested, SkipGetDemo is sent every frame until the view reports the
            // demo has ended.
            do
            {
                if (m_isSkip)
                {
                    m_myView.SkipGetDemo();
                }
                yield return null;
            } while (m_myView.isPlayingDemo);

            PopupWindow pop = GameManager.Instance.systemPopup;
            NetGetItemData itemData = m_data.getItemList[0];
            string message = m_data.getMessage;
            pop.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
            pop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
            pop.SetupItemQuantity(itemData.itemID, itemData.quantity);
            pop.SetupText("", message);
            // The handler removes itself and zeroes itemNum, so the shared system popup keeps
            // neither this window's callback nor its quantity.
            pop.onClosed = () =>
            {
                pop.onClosed = null;
                pop.itemNum = 0;
            };

            pop.Open();
            while (pop.visible)
            {
                yield return null;
            }

            // From here a touch end clears m_isExecuting rather than requesting a skip.
            m_isFinished = true;

            while (m_isExecuting)
            {
                yield return null;
            }

            CloseOwn();
        }

        public override void CallbackTouch(UITouchManager.State _state, TouchInfo _touchInfo, List<GameObject> _results)
        {
            // Touches count only when this is the current window, visible, not in transition and
            // with Co_Execute running.
            if (WindowManager.Instance.currentWindow != this)
            {
                return;
            }

            if (isVisible == false)
            {
                return;
            }

            if (isTransition)
            {
                return;
            }

            if (m_isExecuting == false)
            {
                return;
            }

            // Only a touch end acts, so one press moves the sequence forward once.
            if (_state == UITouchManager.State.End)
            {
                if (m_isFinished)
                {
                    m_isExecuting = false;
                }
                else
                {
                    m_isSkip = true;
                }
            }
        }
    }
}
