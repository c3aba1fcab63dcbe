/*
 * Draws the scrolling list of trainings for one character. A caller sets the character's training
 * data and calls Rebuild, which sizes the scroll content for two items per row and shows an empty
 * message when there are none. The scroll then calls OnUpdateTrainingItem for each slot, which
 * shows or hides the slot and sets up its item. Item clicks go out through onClickTraining, and
 * the display-mode button part calls back into OnClick_TrainingDisp to redraw every visible item.
 * Appear and leave play staggered per-item transitions, then wait until all of them finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// トレーニングの項目を描画するクラス
    /// </summary>
    public class TrnSelView : UIObject
    {
        /// <summary>
        /// １行あたりのトレーニング項目数
        /// </summary>
        const int TRAINING_ITEM_THRESHOLD_PER_LINE = 2;

        [SerializeField]
        private UnlimitedScroll m_trainingScroll = null;

        [SerializeField]
        private Text m_emptyMessage = null;

        /// <summary>
        /// ボタンパーツリスト
        /// </summary>
        [SerializeField]
        private List<TrnSelViewBtnParts> m_btnPartsList = null;

        /// <summary>
        /// キャラクタートレーニングデータ
        /// </summary>
        private NetCharacterTrainingData m_trainigData;

        /// <summary>
        /// 遷移出現フラグ．
        /// </summary>
        private bool m_isAppeared = false;

        /// <summary>
        /// トレーニング候補の遷移タイミングインターバル
        /// </summary>
        [Range(0.0f, 20.0f)]
        [SerializeField]
        private float m_transitionItemInterval = 0.05f;

        #region Public accessors

        /// <summary>
        /// トレーニング選択時のコールバック。
        /// </summary>
        public System.Action<int> onClickTraining { get; set; }

        #endregion

        #region UIObject methods

        /// @see UIObject::InitializeFromLayout().
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // アニメーション設定
            m_animInOutAbs = layout.FindViewByExId("root_1_training_select_training_select_list") as AbsoluteLayout;

            // The empty message is cleared here and on restart; Co_Rebuild sets it only when the
            // list is empty.
            m_emptyMessage.text = string.Empty;

            return (true);
        }


        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();

            m_emptyMessage.text = string.Empty;
            
            SubRefreshCount();
            yield break;
        }

        /// @see UIObject::Co_Clear().
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            // トレーニングリストを全部クリアする
            yield return StartCoroutine(m_trainingScroll.Co_Clear());

            SubRefreshCount();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// キャラクタートレーニングデータ設定
        /// </summary>
        public void SetCharacterTrainingData(NetCharacterTrainingData _data)
        {
            m_trainigData = _data;
        }

        /// <summary>
        /// 選択しているトレーニングIDを取得
        /// </summary>
        public int selectedTrainingID { get; private set; }

        /// <summary>
        /// 表示モード
        /// </summary>
        public TrnConst.TrainingDispMode dispMode {
            // Reads the mode from the first button part of type TrainingDisp, or Start if there is
            // none.
            get
            {
                for (int i = 0; i < m_btnPartsList.Count; ++i)
                {
                    if (m_btnPartsList[i].partsType == TrnSelViewBtnParts.PartsType.TrainingDisp)
                    {
                        return m_btnPartsList[i].trainDispMode;
                    }
                }
                return TrnConst.TrainingDispMode.Start;
            }
        }

        /// <summary>
        /// コンテンツを再構築し、スクロール可能にする.
        /// </summary>
        public void Rebuild()
        {
            // Returns at once; callers poll isRefreshing_ until Co_Rebuild finishes, as
            // TrainingSelect's entry does.
            StartCoroutine(Co_Rebuild());
        }

        /// <summary>
        /// コンテンツ再構築.
        /// </summary>
        private IEnumerator Co_Rebuild()
        {
            // Set before the first yield, so a caller polling right after Rebuild already sees it
            // true.
            isRefreshing_ = true;

            // Clears the selection so no item is drawn as selected after a rebuild.
            selectedTrainingID = -1;

            // 初期化.
            if (! m_trainingScroll.isInitialized)
            {
                yield return StartCoroutine(m_trainingScroll.Co_Initialize());
            }

            // スクロール位置を初期化.
            m_trainingScroll.ResetPosition();


            // スクロールするコンテンツの大きさを算出
            Vector2 size = m_trainingScroll.GetItemSize();
            // Content height is one item height per row of two items: 5 trainings give
            // CeilToInt(2.5) = 3 rows, 4 give 2, and 0 give 0. m_trainigData must already have
            // been set by SetCharacterTrainingData.
            size.y *= Mathf.CeilToInt(m_trainigData.trainingList.Count / (float)TRAINING_ITEM_THRESHOLD_PER_LINE);
            m_trainingScroll.UpdateContentSize(size);

            m_emptyMessage.text = string.Empty;
            if (m_trainigData.trainingList.Count <= 0)
            {
                m_emptyMessage.text = MessageManager.Instance.GetMessage("day", "training_empty_training");
            }

            isRefreshing_ = false;
        }

        /// <summary>
        /// トレーニング出現遷移.
        /// </summary>
        protected override IEnumerator Co_AppearSub()
        {
            // The first pass starts each active item's appear and waits m_transitionItemInterval
            // after each one. With 6 items at 0.05 s, the last item starts 0.25 s after the first.
            // The second pass then waits until every active item has finished.
            AddTransitionCount();
            {
                for (int i = 0; i < m_trainingScroll.GetItemCount(); ++i)
                {
                    GameObject go = m_trainingScroll.GetItem(i);
                    if (go.activeSelf)
                    {
                        TrnTrainingItem item = go.GetComponent<TrnTrainingItem>();
                        item.AppearMain();

                        yield return new WaitForSeconds(m_transitionItemInterval);
                    }
                }
            }

            {
                for (int i = 0; i < m_trainingScroll.GetItemCount(); ++i)
                {
                    GameObject go = m_trainingScroll.GetItem(i);
                    if (go.activeSelf)
                    {
                        TrnTrainingItem item = go.GetComponent<TrnTrainingItem>();
                        while (item.isPlayTransition)
                        {
                            yield return null;
                        }
                    }
                }
            }

            m_isAppeared = true;
            SubTransitionCount();
        }

        /// <summary>
        /// トレーニング退場遷移.
        /// </summary>
        protected override IEnumerator Co_LeaveSub()
        {
            // Same two-pass stagger as Co_AppearSub, playing LeaveMain instead.
            AddTransitionCount();
            {
                for (int i = 0; i < m_trainingScroll.GetItemCount(); ++i)
                {
                    GameObject go = m_trainingScroll.GetItem(i);
                    if (go.activeSelf)
                    {
                        TrnTrainingItem item = go.GetComponent<TrnTrainingItem>();
                        item.LeaveMain();

                        yield return new WaitForSeconds(m_transitionItemInterval);
                    }
                }
            }

            {
                for (int i = 0; i < m_trainingScroll.GetItemCount(); ++i)
                {
                    GameObject go = m_trainingScroll.GetItem(i);
                    if (go.activeSelf)
                    {
                        TrnTrainingItem item = go.GetComponent<TrnTrainingItem>();
                        while (item.isPlayTransition)
                        {
                            yield return null;
                        }
                    }
                }
            }

            m_isAppeared = true;
            SubTransitionCount();
        }

        /// <summary>
        /// スクロールビュー出現遷移.
        /// </summary>
        protected override IEnumerator Co_Show()
        {
            // Showing and hiding the view reuse the staggered item transitions.
            yield return StartCoroutine(Co_AppearSub());
        }

        /// <summary>
        /// スクロールビュー退場遷移.
        /// </summary>
        protected override IEnumerator Co_Hide()
        {
            yield return StartCoroutine(Co_LeaveSub());
        }

        /// <summary>
        /// トレーニング項目選択状態の切り替え．
        /// </summary>
        public void SelectTraining(int _trainingID)
        {
            // The ID is stored first because SetupTrainingItem compares each item's data against
            // it. Re-running setup on every active item moves the selected look and disabled touch
            // to the matching item and restores the rest.
            selectedTrainingID = _trainingID;
            for (int i = 0; i < m_trainingScroll.GetItemCount(); ++i)
            {
                GameObject go = m_trainingScroll.GetItem(i);

                if (go.activeSelf)
                {
                    TrnTrainingItem item = go.GetComponent<TrnTrainingItem>();
                    SetupTrainingItem(item, item.trainingData);
                }
            }
        }

        /// <summary>
        /// トレーニングアイテムの情報初期設定．
        /// </summary>
        private void SetupTrainingItem(TrnTrainingItem _item, NetTrainingData _data)
        {
            // Shared by the scroll update callback and SelectTraining, so both paths give an item
            // the same mode, selection state and click handler. UpdateDisplay runs last so it sees
            // all of them.
            _item.dispMode = this.dispMode;
            _item.trainingData = _data;
            if (_data.id == selectedTrainingID)
            {
                _item.Select();
                _item.SetEnableTouch(false);
            }
            else
            {
                _item.Restore();
                _item.SetEnableTouch(true);
            }
            _item.onClickTraining =  OnClick_Training;
            _item.UpdateDisplay();
        }

        /// <summary>
        /// スキル表記を切り替え．
        /// </summary>
        public void RefreshTrainingDispParam(TrnConst.TrainingDispMode mode)
        {
            // Each item takes its mode from dispMode, which reads the TrainingDisp button part;
            // that part has already advanced its own mode before calling OnClick_TrainingDisp.
            for (int i = 0; i < m_trainingScroll.GetItemCount(); ++i)
            {
                GameObject go = m_trainingScroll.GetItem(i);

                if (go.activeSelf)
                {
                    TrnTrainingItem item = go.GetComponent<TrnTrainingItem>();
                    item.dispMode = this.dispMode;
                    item.UpdateDisplay();
                }
            }
        }

        /// <summary>
        /// 指定したIDのトレーニングアイテムを返す.
        /// </summary>
        public TrnTrainingItem GetTrainingItem(int _trainingID)
        {
            // Unlike the other loops, this one does not skip inactive items; it returns the first
            // item with a matching trainingID, or null.
            for (int index = 0; index < m_trainingScroll.GetItemCount(); ++index)
            {
                GameObject go = m_trainingScroll.GetItem(index);
                TrnTrainingItem item = go.GetComponent<TrnTrainingItem>();
                if (item.trainingID == _trainingID)
                {
                    return item;
                }
            }

            return null;
        }
        #endregion

        #region Event methods

        /// <summary>
        /// スクロールアイテムの更新時のコールバック.
        /// </summary>
        public void OnUpdateTrainingItem(int id, int dataIndex, GameObject go)
        {
            // A slot is shown only when training data is set and its index is inside the list;
            // with 5 trainings, a slot asked for index 5 is hidden.
            go.SetActive(m_trainigData != null && (0 <= dataIndex && dataIndex < m_trainigData.trainingList.Count));
            if (go.activeSelf)
            {
                NetTrainingData data = m_trainigData.trainingList[dataIndex];

                TrnTrainingItem item = go.GetComponent<TrnTrainingItem>();
                SetupTrainingItem(item, data);
            }
        }

        /// <summary>
        /// トレーニングアイテムボタンを押したとき.
        /// </summary>
        public void OnClick_Training(int _trainingID)
        {
            // 処理デリゲート.
            if (onClickTraining != null)
            {
                // Does nothing until a handler is set; TrainingSelect sets it during its setup.
                onClickTraining(_trainingID);
            }
        }

        /// <summary>
        /// 表記切り替えボタンを押したとき.
        /// </summary>
        public void OnClick_TrainingDisp(TrnConst.TrainingDispMode _dispMode)
        {
            RefreshTrainingDispParam(_dispMode);
        }
        #endregion
    }
}
