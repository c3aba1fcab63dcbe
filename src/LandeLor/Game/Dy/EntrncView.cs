/*
 * Drives a character's entrance short event through DyScene's TalkManager in three steps that the
 * caller runs in order: Rebuild loads the event for one character, StartEvent plays it, and
 * Co_Clear finishes it and resets the flags. Each step is a coroutine whose progress shows in
 * flags that the caller polls. A skip request is held until the play loop sees it, and when the
 * event ends the view raises onClickOK itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 入店ビュー.
    /// </summary>
    public class EntrncView : UIObject
    {
        #region コールバック
        public System.Action onClickOK { get; set; }
        #endregion

        #region 非シリアライズフィールド
        /// <summary>
        /// スキップか.
        /// </summary>
        private bool m_isSkip = false;

        /// <summary>
        /// リフレッシュ中か.
        /// </summary>
        private bool m_isRefreshing = false;

        /// <summary>
        /// イベント再生中か.
        /// </summary>
        private bool m_isPlayingEvent = false;

        /// <summary>
        /// イベント再生終了したか.
        /// </summary>
        private bool m_isFinishedEvent = false;
        #endregion

        #region レイアウト生成.

        /// <summary>
        /// レイアウトからオブジェクトを生成.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            return true;
        }

        #endregion	// レイアウト生成.

        #region お片づけ

        /// <summary>
        /// お片づけ.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            // The loop below holds Co_Clear open until the talk manager reports that the short
            // event has finished.
            m_isSkip = false;
            m_isFinishedEvent = false;
            m_isPlayingEvent = false;

            //イベント終了
            DyTalkManager talkMgr = DyScene.Instance.TalkManager;
            talkMgr.FinishShortEvent();

            while (talkMgr.IsInFinishShortEvent)
            {
                yield return null;
            }

            SubRefreshCount();
        }

        #endregion

        #region Accessor
        public bool isRefreshing { get { return m_isRefreshing; } }
        public bool isPlayingEvent { get { return m_isPlayingEvent; } }
        /// <summary>
        /// isFinishedEvent turns true only after onClickOK has been raised.
        /// </summary>
        public bool isFinishedEvent { get { return m_isFinishedEvent; } }
        #endregion

        #region 関数

        /// <summary>
        /// 再構築.
        /// </summary>
        public void Rebuild(CharacterData _charaData)
        {
            StartCoroutine(Co_Rebuild(_charaData));
        }

        /// <summary>
        /// 再構築コルーチン.
        /// </summary>
        public IEnumerator Co_Rebuild(CharacterData _charaData)
        {
            // isRefreshing stays true until the short event has loaded; Entrance polls it before
            // awaiting its network request.
            m_isRefreshing = true;

            List<int> charaList = new List<int>();
            // The event is loaded for this one character only.
            charaList.Add(_charaData.id);

            //イベントロード開始
            DyTalkManager talkMgr = DyScene.Instance.TalkManager;
            talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.Entrance, charaList, 0, 0);

            while (talkMgr.IsLoadingShortEvent)
            {
                yield return null;
            }

            m_isRefreshing = false;
        }

        /// <summary>
        /// イベント開始.
        /// </summary>
        public void StartEvent()
        {
            StartCoroutine(Co_StartEvent());
        }

        /// <summary>
        /// イベント開始コルーチン.
        /// </summary>
        private IEnumerator Co_StartEvent()
        {
            m_isPlayingEvent = true;
            m_isFinishedEvent = false;
            m_isSkip = false;

            //イベント再生
            DyTalkManager talkMgr = DyScene.Instance.TalkManager;
            talkMgr.StartShortEvent();

            while (talkMgr.IsInShortEvent)
            {
                // The skip flag is checked once per frame and cleared after it is forwarded, so
                // one click sends one SkipShortEvent.
                if (m_isSkip)
                {
                    talkMgr.SkipShortEvent();
                    m_isSkip = false;
                }
                yield return null;
            }

            // Raising OK when the event ends is what releases Entrance's wait, so no button press
            // is needed.
            OnClick_OK();

            m_isFinishedEvent = true;
            m_isPlayingEvent = false;
        }

        /// <summary>
        /// スキップクリック.
        /// </summary>
        public void OnClick_Skip()
        {
            // Only sets a flag; a skip clicked before StartEvent is dropped, because Co_StartEvent
            // clears the flag when it begins.
            m_isSkip = true;
        }

        /// <summary>
        /// OKクリック.
        /// </summary>
        public void OnClick_OK()
        {
            if (onClickOK != null)
            {
                onClickOK();
            }
        }
        #endregion
    }
}
