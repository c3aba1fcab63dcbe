/*
 * Keeps one ShUIFukidashiObject per player slot, indexed by player.index, hides them all on Awake,
 * and forwards show and hide requests for a player to its slot; a null player is ignored.
 */
using LandeLor.Core;
using UnityEngine;
using LanbeTix;
using System;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// 吹き出し制御.
    /// </summary>
    public class ShUIFukidashiController : SingletonBehaviour<ShUIFukidashiController>
    {
        [SerializeField]
        ShUIFukidashiObject[] m_fukidashiObjectTable;

        protected override void Awake()
        {
            base.Awake();

            for ( int i = 0; i < m_fukidashiObjectTable.Length; ++i )
            {
                m_fukidashiObjectTable[i].Hide();
            }
        }

        /// <summary>
        /// 表示.
        /// </summary>
        public void Show(int priority, ShPlayer player, string txt, float time, System.Action onComplete, Func<ShPlayer, bool> checkComplete)
        {
            if ( null == player )
            {
                return ;
            }

            // The table needs an entry for every player.index in use; showing again replaces that
            // slot's text and callbacks.
            ShUIFukidashiObject fukidashi = m_fukidashiObjectTable[player.index];

            fukidashi.Show(player, txt, time, onComplete, checkComplete);
        }

        /// <summary>
        /// 隠す.
        /// </summary>
        public void Hide(ShPlayer player)
        {
            if ( null == player )
            {
                return ;
            }

            ShUIFukidashiObject fukidashi = m_fukidashiObjectTable[player.index];

            fukidashi.Hide();
        }

        /// <summary>
        /// 隠す.
        /// </summary>
        public void Clear()
        {
            // Hides every slot, which runs each active slot's completion callback through its
            // Hide.
            for (int i = 0; i < m_fukidashiObjectTable.Length; ++i)
            {
                m_fukidashiObjectTable[i].Hide();
            }
        }
    }
}
