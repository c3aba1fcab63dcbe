/*
 * Window for friend history entries, which the opener supplies through HistoryMemList. It also
 * records which transition the opener should perform after it closes. Opening sets up the view
 * when needed, resets EndTransition, restarts the view and plays the main appear transition.
 * Closing plays the main leave transition and then clears the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using Net = LandeLor.Net;
using Pview = LandeLor.Game.Common.PartyView;

namespace LandeLor.Game.Dy.EventBig1121
{
    public class FriendHistoryWindow : BaseWindow
    {
        [SerializeField]
        private FriendHistoryWindowView m_myView;
        /// <summary>
        /// Stays UNDEFINED unless the close button is used; RootMenu treats UNDEFINED as no
        /// transition.
        /// </summary>
        public UIAssetManager.Type EndTransition = UIAssetManager.Type.UNDEFINED;

        public List<Net.NetFriendGetEffectFriendHist.datHistory> HistoryMemList { get; set; }

        protected override IEnumerator Co_Open()
        {
            if (!m_myView.isReady)
            {
                m_myView.Setup(null);
                while (!m_myView.isReady)
                {
                    yield return null;
                }
            }

            // Reset on every open, so a value from an earlier close does not carry over.
            EndTransition = UIAssetManager.Type.UNDEFINED;

            m_myView.Restart();
            while (m_myView.doRefreshing)
            {
                yield return null;
            }

            m_myView.AppearMain();
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }
        }

        protected override IEnumerator Co_Close()
        {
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

        public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
        {
            switch (_cate)
            {
                case BaseMenuBtnParts.CategoryType.CloseWindow:
                    // Index 0 maps to PREV and any other index to NOBUSE. The window then closes
                    // itself, and the opener reads the value in its closed handler.
                    EndTransition = 0 == _index ? UIAssetManager.Type.PREV : UIAssetManager.Type.NOBUSE;
                    CloseOwn();
                    break;
            }
        }
    }
}
