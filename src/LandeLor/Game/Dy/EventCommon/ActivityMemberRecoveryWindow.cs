/*
 * Shows a confirmation popup and, if the player presses yes there, runs a team recovery popup for
 * the given member IDs. It then reports through a bool callback whether the recovery refreshed
 * anything. The instance Open keeps its coroutine in m_work, so a second call drops the flow
 * already running. The static Open adds this component to a root object and destroys it once the
 * callback has run. Flags captured by the popup lambdas carry the player's choice from the window
 * callbacks into the waiting coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
    /// <summary>
    /// 復調ウィンドウ.
    /// </summary>
    public class ActivityMemberRecoveryWindow : MonoBehaviour
    {
        /// <summary>
        /// 処理用IEnumerator.
        /// </summary>
        private IEnumerator m_work;

        /// <summary>
        /// オープン.
        /// </summary>
        /// <param name="_msg">メッセージ.</param>
        /// <param name="_memList">メンバーリスト.</param>
        /// <param name="_callback">終了コールバック.</param>
        public void Open(string _msg, List<int> _memList, Action<bool> _callback)
        {
            // A stopped earlier flow never reaches its callback, so its caller gets no result for
            // that request.
            if (null != m_work)
            {
                StopCoroutine(m_work);
            }

            this.m_work = this.Co_Execute(_msg, _memList, _callback);
            StartCoroutine(m_work);
        }

        /// <summary>
        /// ウィンドウ操作用.
        /// </summary>
        /// <param name="_callback">終了時に実行するコールバック.</param>
        private IEnumerator Co_Execute(string _msg, List<int> _memList, Action<bool> _callback)
        {
            bool isFinish = false;
            bool doRecovery = false;

            // 確認ポップアップ
            {
                // The handlers set the local flags that the loop below reads. Each handler clears
                // itself first, so it acts at most once even if the window raises it again. Only
                // onClosed ends the wait; pressing yes alone only records the choice.
                WindowManager.Instance.OpenOver(UIAssetManager.Type.RecoveryConfirmWindow, (_window) =>
                {
                    var ctrlWindow = _window as RecoveryConfirmWindow;
                    ctrlWindow.message = _msg;

                    ctrlWindow.onClickYes = () =>
                    {
                        ctrlWindow.onClickYes = null;
                        doRecovery = true;
                    };
                    ctrlWindow.onClosed = () =>
                    {
                        ctrlWindow.onClosed = null;
                        isFinish = true;
                    };
                });

                // Polls once per frame until onClosed has fired.
                while (!isFinish)
                {
                    yield return null;
                }
            }

            // Stays false when the player did not press yes, so the callback then receives false
            // without any recovery popup.
            bool doneRecovery = false;
            if (doRecovery)
            {
                // 復調処理
                {
                    // The popup is configured before Open and hosted on this object. The member
                    // list is copied, so later changes the caller makes to _memList do not reach
                    // the popup.
                    var recover_popup = this.gameObject.AddComponent<RecoverPopupWindow>();
                    recover_popup.mRecoverType = RecoverPopupWindow.RecoverType.RecoverTeam;
                    recover_popup.mContentsType = Net.NetClosetUseConditionRecoveryItem.ContentsType.Battle;
                    recover_popup.mCharactorIDList = new List<int>(_memList);

                    recover_popup.Open();
                    // The result is read from doRefresh only after the popup stops being visible,
                    // and before the component is destroyed.
                    while (recover_popup.mVisible)
                    {
                        yield return null;
                    }

                    doneRecovery = recover_popup.doRefresh;
                    GameObject.Destroy(recover_popup);
                }
            }

            // Runs once the popups have finished, unless a later Open stopped this coroutine
            // first.
            if(null != _callback)
            {
                _callback(doneRecovery);
            }
        }

        /// <summary>
        /// ウィンドウオープン.
        /// </summary>
        /// <param name="_rootObj">このアイテムのルートオブジェクト.</param>
        /// <param name="_msg">メッセージ.</param>
        /// <param name="_memList">メンバーリスト.</param>
        /// <param name="_callback">終了コールバック.</param>
        public static void Open(GameObject _rootObj, string _msg, List<int> _memList, Action<bool> _callback)
        {
            // Each call adds a new component. The wrapper callback forwards the result and then
            // destroys that same component, so it lives only for one flow.
            var ctrlWindow = _rootObj.AddComponent<ActivityMemberRecoveryWindow>();
            ctrlWindow.Open(_msg, _memList, (bool _result) =>
             {
                 if (null != _callback)
                 {
                     _callback(_result);
                 }

                // 削除処理
                GameObject.Destroy(ctrlWindow);
             });
        }
    }
}
