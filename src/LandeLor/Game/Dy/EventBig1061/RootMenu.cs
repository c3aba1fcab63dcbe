/*
 * Runs the event's root menu. ExecuteStart writes the stage to play into the shared sortie data,
 * then starts a network request and an info load side by side. It continues into the base start
 * only if the request did not fail. The stored request result then gates the later steps: the
 * entry transition is skipped on failure, and the exit transition runs the base exit only on
 * success. Entry fills the view's active event value and message text, rebuilds it, waits for the
 * refresh, then plays BGM. Using the event item opens a character select window, and a valid pick
 * moves to the active event transition.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1061
{
    public class RootMenu : EventPic.Base.BaseRootMenu
    {
        /// <summary>
        /// Result of the request started in ExecuteStart; None means it is still pending. The entry
        /// and exit transitions read this value later.
        /// </summary>
        private eNetResult m_net_resut_on_execute_start = eNetResult.None;
        private RootMenuView m_myView = null;

        //-------------------------------------------------------------------
        private RootMenuView myView
        {
            get
            {
                // Cast lazily from m_menuView. If the cast fails the field stays null and is tried
                // again on the next access.
                if (m_myView == null)
                    m_myView = m_menuView as RootMenuView;

                return m_myView;
            }
        }

        //-------------------------------------------------------------------
        protected override IEnumerator ExecuteStart() 
        {
            // プレイしたい場所の更新.
            SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
            SortieData sortie = sdb.sortieData;
            sortie.playAreaID.questType = 8;
            sortie.playAreaID.eventID = eventID;
            sortie.playAreaID.worldIndex = 1;
            sortie.playAreaID.stageIndex = 1;
            // 通信開始.
            m_net_resut_on_execute_start = eNetResult.None;
            // Not yielded on, so the request runs while the info load at the next step proceeds.
            StartCoroutine(co_networking_on_execute_start(sortie.playAreaID.stageID,
                (e) =>
                {
                    m_net_resut_on_execute_start = e;
                }));
            //情報ロード.
            yield return StartCoroutine(co_loadinfo_on_execute_start());

            // The request may end before or after the load, so the loop polls each frame until the
            // callback has set a result.
            while (m_net_resut_on_execute_start == eNetResult.None)
            {
                yield return null;
            }

            // On Fail the base start is never run.
            if (m_net_resut_on_execute_start == eNetResult.Fail)
                yield break;

            yield return StartCoroutine(base.ExecuteStart()); 
        }

        //-------------------------------------------------------------------
        protected override IEnumerator ExecuteEntryTransition()
        {
            if (m_net_resut_on_execute_start == eNetResult.Fail)
                yield break;

            // 活性度.
            myView.ActiveEventCondValue = m_net_activeEvInfo.retActiveEventRemVal;
            // Empty by default, so the view still gets a string when the message bank is missing.
            myView.StrFmtActiveEventCond = string.Empty;

            LanbeTix.MessageBank msg_bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(MessageBankName);
            if (msg_bank != null)
            {
                myView.StrFmtActiveEventCond = msg_bank.GetMessageByLabel("info_active_event_value", 0);
            }

            myView.Rebuild();

            // The rebuild may refresh over several frames, so BGM and the base transition wait
            // until it is done.
            while (myView.isRefreshing_ == true)
            {
                yield return null;
            }

            var setting_bgm = m_soundSetting.GetSoundSetting("BGM_RootMenu");
            if (setting_bgm != null)
            {
                DyScene.Instance.PlayBGM(setting_bgm.BgmID, false);
            }

            yield return StartCoroutine(base.ExecuteEntryTransition());
        }

        //-------------------------------------------------------------------
        protected override IEnumerator ExecuteExitTransition()
        {
            if (m_net_resut_on_execute_start == eNetResult.Success)
            {
                yield return StartCoroutine(base.ExecuteExitTransition()); 
            }

            var nxt_trans = nextTransition;
            // PREV is resolved to the current transition, so the fade check below compares against
            // a concrete target.
            if (nxt_trans == UIAssetManager.Type.PREV)
            {
                nxt_trans = TransitionRoot.GetCrntTransition();
            }

            // フェードアウト.
            if (m_activeEventTransition == nxt_trans)
            {
                // Fades only when leaving toward the active event transition, and waits until the
                // fade finishes.
                GameManager.FadeOut(0.4f);

                while (GameManager.IsFading())
                {
                    yield return null;
                }
            }
        }

        IEnumerator Co_TryGoToActiveEvent(int _chara_id)
        {
            // Does nothing without pic settings or with a negative character id.
            if ((null != m_picSetting)
                && 0 <= _chara_id)
            {
                DyScene.Instance.IsNeedGenerateGroup = true;
                DyScene.Instance.MenuTransition(m_activeEventTransition, true, _chara_id);
            }
            yield break;
        }

        //-------------------------------------------------------------------
        public override void OnClick_UseEventItem()
        {
            // Touch apply 1 stays off while the window is open. It is turned back on only when no
            // character is picked; after a pick it stays off while the menu transition runs.
            LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
            List<LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo> ls_chara = new List<LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo>();
            var cdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
            for (int i = 0; i < cdb.GetDataNum_(); ++i)
            {
                var c_data = cdb.GetDataByIndex_(i);
                var c_info = new LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo();
                c_info.chara_id = c_data.id;
                // Every character is listed, but only ones with IsAttendance set and flagArousal
                // clear can be chosen.
                c_info.is_enable = c_data.IsAttendance && !c_data.status.flagArousal;
                c_info.name_task1 = null;
                c_info.name_task2 = null;
                ls_chara.Add(c_info);
            }

            var setting = new LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.ViewSetting();
            LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.OpenOnWindowManager(setting, ls_chara, (w) =>
                {
                    var window = w as LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow;
                    if (window.SelectCharaId >= 0)
                    {
                        StartCoroutine(Co_TryGoToActiveEvent(window.SelectCharaId));
                    }
                    else
                    {
                        LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
                    }
                });

        }

    }
}
