/*
 * Window that shows a list of obtained items and closes itself once the view reports every entry
 * selected and no animation playing. Item data and sound settings pass straight through to the
 * view. Opening sets up the view when needed, then restarts, rebuilds and plays the main and sub
 * appear transitions, waiting on each step. Closing plays the sub and main leave transitions and
 * then clears the view. A watcher coroutine, started at the end of opening, performs the close,
 * and candy select clicks are forwarded to the view by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix.Gfx;
using Net = LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1121
{
    public class CandyWindow : BaseWindow
    {
        [SerializeField]
        private CandyWindowView m_myView;

        public void SetGetItemList(List<Net.NetCampusExecute.NetCampusGetItemData> _dataList)
        {
            m_myView.SetGetItemList(_dataList);
        }

        public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
        {
            m_myView.SetSoundSetting(_soundSetting);
        }

        protected override IEnumerator Co_Open()
        {
            // Setup runs only while the view is not ready; later opens reuse the prepared view.
            if (!m_myView.isReady)
            {
                m_myView.Setup(null);
                while (!m_myView.isReady)
                {
                    yield return null;
                }
            }
            // Each step polls its busy flag before the next begins, so a transition never overlaps
            // a restart or rebuild.
            m_myView.Restart();
            while (m_myView.doRefreshing)
            {
                yield return null;
            }

            m_myView.Rebuild();
            while (m_myView.isRefreshing_)
            {
                yield return null;
            }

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

            // Not awaited, so opening completes while the watcher keeps polling.
            StartCoroutine(Co_WatchFinish());
        }

        protected override IEnumerator Co_Close()
        {
            m_myView.LeaveSub();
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

        private IEnumerator Co_WatchFinish()
        {
            while (!m_myView.isAllSelect)
            {
                yield return null;
            }
            // Also waits for running animations, so the last selection finishes playing before the
            // close.
            while (m_myView.isAnyPlayAnim)
            {
                yield return null;
            }

            // The end sound is optional. With no sound setting, or no entry named Se_CrabEnd, the
            // window closes without it.
            if (m_myView.soundSetting != null)
            {
                var settingData = m_myView.soundSetting.GetSoundSetting("Se_CrabEnd");
                if (settingData != null)
                {
                    OpenEventSoundSetting.PlaySimple(m_myView.soundSetting, settingData);
                }
            }

            CloseOwn();
        }

        public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
        {
            switch (_cate)
            {
                // Other categories are ignored.
                case BaseMenuBtnParts.CategoryType.CandySelect:
                    m_myView.OnClick_Item(_index);
                    break;
            }
        }
    }
}
