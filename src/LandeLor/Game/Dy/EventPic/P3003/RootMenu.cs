/*
 * Runs the root menu for an active event. Start fills the sortie data with this menu's own event
 * ID and waits for both the network request and the info load before calling the base start. Entry
 * copies the remaining condition value and its format text into the view, then rebuilds it. Exit
 * fades out when the next screen is m_activeEventTransition. Using the event item sends no new
 * request; after confirmation it acts on the active event info already held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventPic.P3003
{
	public class RootMenu : BaseRootMenu
	{ 
        eNetResult m_net_resut_on_execute_start = eNetResult.None; // execute start 内で使用する NET 結果

        RootMenuView m_myView = null;
        RootMenuView myView
        {
            get{
                if( m_myView == null )
                {
                    m_myView = m_menuView as RootMenuView;
                }
                return m_myView;
            }
        }

        protected override IEnumerator ExecuteStart()
		{
            var sdb = Database.Instance.school;
            var sortieData = sdb.sortieData;

            // 必要な情報を sortieData に入れる
            sortieData.playAreaID.questType = 5;
            // Uses this menu's eventID property rather than the joined-event data.
            sortieData.playAreaID.eventID = this.eventID;
            sortieData.playAreaID.worldIndex = 1;
            sortieData.playAreaID.stageIndex = 1;

            // event_info を取得
            m_net_resut_on_execute_start = eNetResult.None;
            // Runs the request in parallel with the awaited info load; the loop below polls the
            // callback's result each frame.
            StartCoroutine(co_networking_on_execute_start( sortieData.playAreaID.stageID, (eNetResult e) => { m_net_resut_on_execute_start = e; } ));
            yield return StartCoroutine( co_loadinfo_on_execute_start() );
            while(m_net_resut_on_execute_start == eNetResult.None ){ yield return null; }
            if (m_net_resut_on_execute_start == eNetResult.Fail) { yield break; }
            // ここまで＝成功

            yield return StartCoroutine(base.ExecuteStart());
        }

        protected override IEnumerator ExecuteEntryTransition()
        {
            if(m_net_resut_on_execute_start == eNetResult.Fail) { yield break; }

            // Copies the remaining value from the stored active event info. The format string
            // starts empty and is replaced only when the message bank named by MessageBankName
            // exists.
            myView.ActiveEventCondValue = m_net_activeEvInfo.retActiveEventRemVal;
            myView.StrFmtActiveEventCond = string.Empty;
            var msgBank = Singleton<MessageManager>.Instance.GetBank(MessageBankName);
            if( msgBank != null)
            {
                myView.StrFmtActiveEventCond = msgBank.GetMessageByLabel("info_active_event_value", 0);
            }

            // Both values are set before Rebuild is started, and the loop waits until the view
            // clears isRefreshing_.
            myView.Rebuild();
            while (myView.isRefreshing_)
            {
                yield return null;
            }

            // オープニングイベントのBGM選択
            var bgmSetting = m_soundSetting.GetSoundSetting("BGM_RootMenu");
            if (bgmSetting != null)
            {
                DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
            }

            yield return StartCoroutine(base.ExecuteEntryTransition());
        }

        protected override IEnumerator ExecuteExitTransition()
        {
            if(m_net_resut_on_execute_start == eNetResult.Success){
                yield return StartCoroutine(base.ExecuteExitTransition());
            }

            var nextTrans = this.nextTransition;
            
            if (nextTrans == UIAssetManager.Type.PREV)
            {
                nextTrans = TransitionRoot.GetCrntTransition();
            }

            // Fades out for 0.4 and waits for the fade only when the resolved next screen matches
            // m_activeEventTransition.
            if (m_activeEventTransition == nextTrans)
            {
                GameManager.FadeOut(0.4f);
                while (GameManager.IsFading())
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Reads the already fetched active event info and does nothing if that info or
        /// m_picSetting is null. A negative character ID opens a warning popup; any other ID moves
        /// to m_activeEventTransition with that ID.
        /// </summary>
        IEnumerator Co_TryGoToActiveEvent()
        {
            if( m_net_activeEvInfo != null &&  null != m_picSetting)
            {
                int charaID = m_net_activeEvInfo.retActiveEventCharacterID;
                if( charaID < 0 )
                {
                    OpenSystemPopup("warning_active_event_disable");
                }
                else
                {
                    DyScene.Instance.IsNeedGenerateGroup = true;
                    DyScene.Instance.MenuTransition(m_activeEventTransition, true, new object[] { charaID });
                }
            }
            yield break;
        }

        public override void OnClick_UseEventItem()
        {

            // Always shows the confirmation, whatever item count is held; only a positive answer
            // starts the coroutine.
            OpenSystemConfirmPopup("confirm_active_event", (bool _ret) =>
            {
                if (_ret)
                {
                    StartCoroutine(Co_TryGoToActiveEvent());
                }
            });
        }
    }
}
