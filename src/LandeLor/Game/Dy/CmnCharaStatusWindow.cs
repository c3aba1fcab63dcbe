/*
 * Hosts the character status popup and drives its view through the popup lifecycle.
 * SetCharacterData only stores the normal data and the optional PvP data; nothing is drawn until
 * Co_Appear refreshes the view from page 0, or Refresh redraws it while keeping the current page.
 * Each lifecycle coroutine starts a view action and then polls a view flag every frame, so the
 * popup only moves on once the view has finished. Closing goes through Leave, reached from the
 * view's close button or from a touch outside the window, and both paths are blocked while another
 * window or the system popup is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// キャラクターステータスウィンドウ
    /// </summary>
    public class CmnCharaStatusWindow : PopupBase
    {
        /// <summary>
        /// ウィンドウ描画処理
        /// </summary>
        [SerializeField]
        CmnCharaStatusWindowView m_myView = null;

        /// <summary>
        /// キャラクターデータ
        /// </summary>
        CharacterData m_charaData;

        /// <summary>
        /// キャラクターデータ(PvP用)
        /// </summary>
        PvpCharacterData m_charaDataPvP;

        /// <summary>
        /// 初期化開始処理
        /// </summary>
        /// <param name="src">生成元</param>
        /// <returns>初期化中なのでtrueを返す</returns>
        protected override IEnumerator Co_Setup(GameObject src)
        {
            // Setup receives null as its source. The close callback is wired only after the view
            // reports ready, so the close button does nothing while the layout is still
            // initialising.
            m_myView.Setup(null);
            // レイアウト初期化待ち
            while (m_myView.isReady == false) { yield return null; }
            m_myView.onClickClose = OnClick_Close;
        }

        /// <summary>
        /// リスタート開始処理
        /// </summary>
        /// <returns>リスタート中かどうか</returns>
        public override IEnumerator Co_Restart()
        {
            // The count is raised before the view restart and lowered only once the view stops
            // refreshing, which keeps the pair balanced even when the wait spans several frames.
            AddRefreshCount();
            m_myView.Restart();
            while (m_myView.doRefreshing == true) { yield return null; }
            SubRefreshCount();
        }

        /// <summary>
        /// 離れる際のクリア処理
        /// </summary>
        /// <returns>クリア中かどうか</returns>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            m_myView.Clear();
            while (m_myView.doRefreshing == true) { yield return null; }
            SubRefreshCount();
        }

        /// <summary>
        /// 表示するキャラクターデータ設定
        /// </summary>
        /// <param name="_data">キャラクターデータ</param>
        /// <param name="_pvp">PvPキャラクターデータかnull</param>
        public void SetCharacterData(CharacterData _data, PvpCharacterData _pvp = null)
        {
            m_charaData = _data;
            // Passing no PvP data puts the view in normal mode and lets a touch outside the window
            // close it again.
            m_charaDataPvP = _pvp;
        }

        /// <summary>
        /// 装備ページ有効設定
        /// </summary>
        public void SetWearPageEnabled(bool enabled)
        {
            m_myView.wearPageEnabled = enabled;
        }

        /// <summary>
        /// リフレッシュ
        /// </summary>
        public void Refresh()
        {
            // Page -1 tells the view to keep its current page unless the character ID differs from
            // the one already shown.
            m_myView.Refresh(m_charaData, m_charaDataPvP, -1);
        }

        /// <summary>
        /// 登場開始処理
        /// </summary>
        /// <returns>登場中かどうか</returns>
        protected override IEnumerator Co_Appear()
        {
            // The two-argument overload passes page 0, so each appearance starts on the parameter
            // page.
            m_myView.Refresh(m_charaData, m_charaDataPvP);
            while (m_myView.isRefreshing_ == true)
            {
                yield return null;
            }

            m_myView.AppearMain();
            while (m_myView.isPlayTransition == true) { yield return null; }
        }

        /// <summary>
        /// 退場処理開始処理
        /// </summary>
        /// <returns>退場処理中かどうか</returns>
        protected override IEnumerator Co_Leave()
        {
            m_myView.LeaveMain();
            while (m_myView.isPlayTransition == true) { yield return null; }
        }

        /// <summary>
        /// 閉じるボタンを押す処理
        /// </summary>
        void OnClick_Close()
        {
            // 表示中ではない
            if (isVisible == false) { return; }
            // 離脱中
            if (isLeaving == true) { return; }

            // 親にウィンドウが残っている
            if (WindowManager.Instance.currentWindow != null) { return; }
            if (GameManager.Instance.systemPopup.visible) { return; }

            Leave();
        }

        /// <summary>
        /// 画面の情報タッチされた時のタッチコールバック
        /// </summary>
        /// <param name="_state">タッチ状態ステート</param>
        /// <param name="_touchInfo">タッチ情報</param>
        /// <param name="_results">タッチ位置情報</param>
        public override void CallbackTouch(UITouchManager.State _state, LanbeTix.TouchInfo _touchInfo, List<GameObject> _results)
        {
            // PvP実装のため、ウィンドウ外タッチ無効
            if (m_charaDataPvP != null) { return; }

            // 表示中ではない
            if (isVisible == false) { return; }
            // 離脱中
            if (isLeaving == true) { return; }

            // 親にウィンドウが残っている
            if (WindowManager.Instance.currentWindow != null) { return; }
            if (GameManager.Instance.systemPopup.visible) { return; }

            // 押した位置が自分の子要素か
            for (int i = 0; i < UITouchManager.Instance.latestBeginList.Count; ++i)
            {
                // latestBeginList holds the objects hit when the touch began. If any of them lies
                // in this window's hierarchy, the touch counts as inside and the window stays
                // open.
                Transform tmpTrans = UITouchManager.Instance.latestBeginList[i].transform;
                if (DyUtility.IsExistHierarchy(transform, tmpTrans) == true)
                {
                    return;
                }
            }

            // Reached only when no touched object belongs to this window, so a tap outside it
            // closes the popup the same way the close button does.
            Leave();
        }
    }
}
