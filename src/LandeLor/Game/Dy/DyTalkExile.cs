/*
 * Scene component that registers itself with DyScene on Awake, caches the player and talk managers
 * and a child named PlayerPoint1 on Start, and through Begin stores a group state and runs a
 * coroutine that waits one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary> プレイヤーの追い出し </summary>
    public class DyTalkExile : MonoBehaviour
    {
        const float MOTION_DELAY_TIME = 0.4f;
        const float MOVE_SPEED = 1f;
        const float ROT_SPEED = 360f;

        DyPlayerManager m_playerManager;
        DyTalkManager m_talkManager;

        DyGroupSetting.GroupState m_groupState;

        Transform m_transform;

        Transform m_frontCamera;

        Transform m_afterCamera;

        Transform m_afterPosition;

        private void Awake()
        {
            // Without a DyScene the component stays unregistered, and its managers stay null.
            if (DyScene.Instance != null)
            {
                DyScene.Instance.TalkExile = this;
            }
        }

        private void Start()
        {
            if (DyScene.Instance != null)
            {
                m_playerManager = DyScene.Instance.PlayerManager;
                m_talkManager = DyScene.Instance.TalkManager;
            }

            m_transform = transform;

            m_afterPosition = m_transform.Find("PlayerPoint1");
        }

        /// <summary> 追い出し開始 </summary>
        public void Begin(DyGroupSetting.GroupState groupState)
        {
            // Begin is meant to be called after Start.
            m_groupState = groupState;
            StartCoroutine(CoroutineUpdate());
        }

        IEnumerator CoroutineUpdate()
        {
            // The coroutine only waits one second, then ends.
            yield return new WaitForSeconds(1f);
        }
    }
}
