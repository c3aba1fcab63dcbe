/*
 * Displays the AP battle menu's boss level, battle costs, AP lamps and countdowns from the
 * bossInfo record the menu assigns, and tells the menu when a countdown ends. Refresh writes the
 * fixed values, then starts Co_RemTimeWork (the boss escape countdown) if none is running and
 * restarts Co_RecoverTimeWork (the AP recovery countdown). Each countdown rewrites its text every
 * frame and calls onNotifyTimeExpired or onNotifyApRecovered once the current time reaches its
 * target date. The date and AP properties read from bossInfo and fall back to -1 or 0 when it is
 * null. AP lamps switch between two UV rectangles built in InitializeFromLayout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventCommon
{
    /// <summary>
    /// APバトル画面のビュー
    /// </summary>
    public class EvCmnApBattleMenuView : UIObject
    {
        #region field

        /// <summary>
        /// ボスレベル
        /// </summary>
        [SerializeField]
        private ManualNumberDigit m_uiBossLevelNum = default;

        /// <summary>
        /// 通常バトルAPコスト
        /// </summary>
        [SerializeField]
        private Text m_uiBattleCostText = default;

        /// <summary>
        /// 全力バトルAPコスト
        /// </summary>
        [SerializeField]
        private Text m_uiPowerBattleCostText = default;

        /// <summary>
        /// ap点灯管理
        /// </summary>
        [SerializeField]
        private List<RawImageEx> m_uiApList;

        /// <summary>
        /// 回復時間
        /// </summary>
        [SerializeField]
        private Text m_uiRecoverTime = default;
        [SerializeField]
        private Text m_uiBossTime = default;

        /// <summary>
        /// 回復時間背景
        /// </summary>
        [SerializeField]
        private RawImageEx m_uiRevoverBaseImage = default;

        /// <summary>
        /// 回復時間MAX
        /// </summary>
        [SerializeField]
        private Text m_uiRecoverMaxTime = default;

        /// <summary>
        /// 回復時間背景MAX
        /// </summary>
        [SerializeField]
        private RawImageEx m_uiRecoverMaxBaseImage = default;

        /// <summary>
        /// 遂行難易度のイメージ
        /// </summary>
        [SerializeField]
        private RawImageEx m_uiFormidableEnemyImage = default;
        
        /// <summary>
        /// パーツ
        /// </summary>
        [SerializeField]
        private List<EvCmnApBattleMenuBtnParts> m_btnParts = default;

        #endregion field

        #region property





        /// <summary>
        /// メッセージ（表示用残り時間ヘッダ 出現まで）
        /// </summary>
        public string               StrBossTimeHeader       = string.Empty;

        /// <summary>
        /// メッセージ（表示用残り時間ヘッダ 移動再出現まで）
        /// </summary>
        public string               StrRecoverTimeHeader    = string.Empty;

        /// <summary>
        /// メッセージ（表示用残り時間ヘッダ MAX回復まで）
        /// </summary>
        public string               StrRecoverMaxTimeHeader = string.Empty;


        /// <summary>
        /// ポップアップメッセージ表示要求
        /// </summary>
        public Action<string> onClick_SystemPopup { get; set; }

        /// <summary>
        /// バトル画面遷移
        /// </summary>
        public Action<EvCmnApBattleMenuBtnParts.CategoryType, int, int> onClick_BattleSelect { get; set; }

        /// <summary>
        /// AP回復指示
        /// </summary>
        public Action onClick_ApRecover { get; set; }

        /// <summary>
        /// 残り時間切れ（ボスが现れている最中にボス消滅、再出現済みで再出現時間切れの依頼）
        /// </summary>
        public Action onNotifyTimeExpired { get; set; }

        /// <summary>
        /// AP回復した際にバトル情報を取り直し
        /// </summary>
        public Action onNotifyApRecovered { get; set; }

        /// <summary>
        /// Finds the root layout whose in and out animations the transition methods play. It then
        /// builds m_apUVs with one rectangle per AP enum value (two) from the texture UV labels.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            m_animInOutAbs = layout.FindViewByExId("root_ev_ap_layout_root") as AbsoluteLayout;

            m_animInOutAbs.StartAllAnimDefault();

            // AP用UV配列生成
            m_apUVs = new Rect[LanbeTix.Utility.EnumCount<AP>()];

            TexUVData uvd = uvMan.GetUVData(STR_AP_ON_LABEL);
            m_apUVs[(int)AP.ON] = LayoutUGUIUtility.MakeUnityUVRect(uvd);

            uvd = uvMan.GetUVData(STR_AP_OFF_LABEL);
            m_apUVs[(int)AP.OFF] = LayoutUGUIUtility.MakeUnityUVRect(uvd);


            return true;
        }

        /// <summary>
        /// 開始前に参照の更新等を行う
        /// 残り時間タイマーを実動させない為
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            // Clearing m_bossTimeWorker lets the next Refresh start a new boss countdown.
            AddRefreshCount();

            m_bossTimeWorker = null;

            SubRefreshCount();
            yield break;
        }

        /// <summary>
        /// 終了時にアクセスに必要な参照を切る
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            yield break;
        }

        /// <summary>
        /// メニュー共通部分 上部表示
        /// </summary>
        protected override IEnumerator Co_AppearMain()
        {
            AddTransitionCount();       // 遷移開始
            
            m_animInOutAbs.StartAllAnimIn();

            SubTransitionCount();       // 遷移終了
            yield return null;
        }

        /// <summary>
        /// メニュー共通部分 上部非表示
        /// </summary>
        protected override IEnumerator Co_LeaveMain()
        {
            AddTransitionCount();   // 遷移開始

            m_animInOutAbs.StartAllAnimOut();

            yield return null;

            m_recoverTimeWorker = null;

            // The boss countdown is stopped so that its expiry callback does not reach the menu
            // after the view leaves.
            if (m_bossTimeWorker != null)
            {
                StopCoroutine(m_bossTimeWorker);
                m_bossTimeWorker = null;
            }

            SubTransitionCount();   // 遷移終了

            yield return null;
        }

        /// <summary>
        /// 復帰
        /// </summary>
        protected override IEnumerator Co_Show()
        {
            AddTransitionCount();   // 遷移開始

            // Plays the show animation into its stop state, then waits until it finishes before
            // ending the transition count.
            m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            SubTransitionCount();   // 遷移終了
        }

        /// <summary>
        /// 退避
        /// </summary>
        protected override IEnumerator Co_Hide()
        {
            AddTransitionCount();   // 遷移開始

            m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");

            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            SubTransitionCount();   // 遷移終了
        }


        private long GetNowDate()
        {
            return LandeLor.Game.Common.TimeUtility.GetCurrentTime();
        }


        /// <summary>
        /// ボス消失までの時間を返却
        /// </summary>
        /// <returns></returns>
        public long GetBossRemainTime()
        {
            long now_date = GetNowDate();

            // Difference in the units TimeUtility returns; for example, end 1000 and now 940 give
            // 60. Without boss info endDate is -1, so the result is negative.
            long remain_date = endDate - now_date;
            return remain_date;
        }

        /// <summary>
        /// Runs until the current time reaches endDate, rewriting the boss time text each frame,
        /// then clears the text and notifies the menu. If endDate is already past, including -1
        /// without boss info or a negative escape date, the loop is skipped and the notification
        /// fires on the first run.
        /// </summary>
        private System.Collections.IEnumerator Co_RemTimeWork()
        {
            // ボス消失までの残り時間を更新する
            long nowDate = GetNowDate();
            string remainDateText = string.Empty;
            // 現在日時がボス消失日を超えたらループを抜ける
            while (nowDate < endDate)
            {
                // ボス消失までの残り時間を取得
                long remain_date = GetBossRemainTime();

                // 時刻表記に変換
                remainDateText = DyUtility.GetRemainingTimeText_HHMMSS(remain_date);

                if (m_uiBossTime != null)
                {
                    m_uiBossTime.text = StrBossTimeHeader + remainDateText;
                }

                yield return null;

                // 現在時刻取得
                nowDate = GetNowDate();
            }

            m_uiBossTime.text = string.Empty;
            if (onNotifyTimeExpired != null)
            {
                onNotifyTimeExpired();
            }

            // Clearing the reference lets the next Refresh start a new countdown.
            m_bossTimeWorker = null;
        }

        /// <summary>
        /// Counts down to recoverDate each frame and, when recoverMaxDate is 0 or more, also
        /// updates the time left until full recovery. Refresh starts it only when recoverDate is 0
        /// or more.
        /// </summary>
        private System.Collections.IEnumerator Co_RecoverTimeWork()
        {
            // AP回復時間を更新する（再出現の可能性がある）
            long nowDate = GetNowDate();
            string remainDateText = string.Empty;
            string remainMaxDateText = string.Empty;

            // 現在日時がAp回復日を超えたらループを抜ける
            while (nowDate < recoverDate)
            {
                // MAX回復日が設定されていたら、表示テキストを更新する
                if (recoverMaxDate >= 0)
                {
                    // AP回復MAX残り時間を取得
                    long remainMaxDate = recoverMaxDate - nowDate;

                    // 時刻表記に変換
                    remainMaxDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainMaxDate);

                    // MAX回復時間
                    if (m_uiRecoverMaxTime != null)
                    {
                        m_uiRecoverMaxTime.text = StrRecoverMaxTimeHeader + remainMaxDateText;
                    }
                }


                if (recoverDate >= 0)
                {
                    // AP回復までの残り時間を取得
                    long remain_date = recoverDate - nowDate;

                    // 時刻表記に変換
                    remainDateText = DyUtility.GetRemainingTimeText_HHMMSS(remain_date);

                    // 回復時間
                    if (m_uiRecoverTime != null)
                    {
                        m_uiRecoverTime.text = StrRecoverTimeHeader + remainDateText;
                    }

                    yield return null;

                    // 現在時刻取得
                    nowDate = GetNowDate();
                }
            }

            // Once the recovery date passes, one more frame is waited before the menu is notified;
            // the menu then fetches boss info again.
            yield return null;

            if (onNotifyApRecovered != null && recoverDate >= 0)
            {
                onNotifyApRecovered();
            }

            m_recoverTimeWorker = null;
        }

        /// <summary>
        /// 請求結果
        /// </summary>
        public LandeLor.Net.NetEventGetSpaBossInfo.bossInfoData bossInfo { get; set; }

        /// <summary>
        /// ボスの消失日付
        /// </summary>
        public long endDate
        {
            get{
                if (bossInfo != null){
                    return bossInfo.retBossEscapeDate;
                }
                // -1 means "no date" when bossInfo is null; it is the same negative value that the
                // timers and SetApRefresh test for.
                return -1;
            }
        }


        /// <summary>
        /// AP回復時間
        /// </summary>
        public long recoverDate
        {
            get
            {
                if (bossInfo != null)
                {
                    return bossInfo.retApRecoverDate;
                }
                return -1;
            }
        }

        /// <summary>
        /// AP全回復日時
        /// </summary>
        public long recoverMaxDate
        {
            get
            {
                if (bossInfo != null)
                {
                    return bossInfo.retApRecoverMaxDate;
                }
                return -1;
            }
        }

        /// <summary>
        /// 現在AP
        /// </summary>
        public int ap
        {
            get{
                if(bossInfo != null){
                    return bossInfo.retAp;
                }
                // AP and cost values fall back to 0 without boss info.
                return 0;
            }
        }

        /// <summary>
        /// AP最大値
        /// </summary>
        public int apMax
        {
            get{
                if(bossInfo != null){
                    return bossInfo.retApMax;
                }
                return 0;
            }
        }

        /// <summary>
        /// 消費AP 通常
        /// </summary>
        public int costBattle
        {
            get{
                if(bossInfo != null){
                    return bossInfo.retCostBattle;
                }
                return 0;
            }
        }

        /// <summary>
        /// 消費AP 全力
        /// </summary>
        public int costPowerBattle
        {
            get{
                if(bossInfo != null){
                    return bossInfo.retCostPowerBattle;
                }
                return 0;
            }
        }

        /// <summary>
        /// ボスレベル
        /// </summary>
        public int bossLevel
        {
            get{
                if(bossInfo != null){

                    // Level is the defeat count plus one, capped at 999 for display: 0 defeats
                    // gives 1, and 1500 gives 999.
                    int level = bossInfo.retDefeatNum + 1;

                    if(level >= 1000){
                        level = 999;
                    }
                        
                    return level;
                }

                return 0;
            }
        }

        #endregion property

        #region method

        public void Refresh()
        {
            StartCoroutine(Co_Refresh());
        }

        private System.Collections.IEnumerator Co_Refresh()
        {
            // The body has no yield before its end, so the whole refresh runs inside the
            // StartCoroutine call and isRefreshing_ is false again by the time Refresh returns.
            isRefreshing_ = true;

            // level
            m_uiBossLevelNum.SetNumber(bossLevel, false);

            // 消費 
            m_uiBattleCostText.text      = costBattle.ToString();
            m_uiPowerBattleCostText.text = costPowerBattle.ToString();

            // ap
            int now_ap = ap - 1;

            // AP設定
            if (m_uiApList != null)
            {
                // Lamp i is lit when i <= ap - 1, so the first ap lamps are lit; with AP 3 and 5
                // lamps, indices 0 to 2 are on and 3 and 4 are off.
                for (int i = 0; i < m_uiApList.Count; i++)
                {
                    m_uiApList[i].uvRect = m_apUVs[(int)AP.OFF];

                    if (now_ap >= i)
                    {
                        m_uiApList[i].uvRect = m_apUVs[(int)AP.ON];
                    }
                }
            }

            // 表示初期化
            m_uiBossTime.text = string.Empty;
            m_uiRecoverTime.text = string.Empty;

            m_uiFormidableEnemyImage.enabled = true;
            m_uiBossTime.enabled = true;

            // Sets the visibility of the recovery texts from ap and recoverMaxDate before the
            // timers start writing to them.
            SetApRefresh();
            
            // ボス消失時間
            if (m_bossTimeWorker == null)
            {
                // The boss countdown starts only if none is running, so repeated refreshes do not
                // stack timers. Its loop reads endDate each frame, so it follows a newly assigned
                // bossInfo.
                m_bossTimeWorker = Co_RemTimeWork();
                if (m_bossTimeWorker != null)
                {
                    StartCoroutine(m_bossTimeWorker);
                }
            }

            // AP回復時間
            if (m_recoverTimeWorker != null)
            {
                // The recovery countdown is stopped and restarted on every refresh so that it
                // picks up a new recoverDate; with a negative recoverDate none is started.
                StopCoroutine(m_recoverTimeWorker);
                m_recoverTimeWorker = null;
            }
            if (recoverDate >= 0)
            {
                m_recoverTimeWorker = Co_RecoverTimeWork();
            }
            if (m_recoverTimeWorker != null)
            {
                StartCoroutine(m_recoverTimeWorker);
            }

            isRefreshing_ = false;
            yield break;
        }

        public void SetApRefresh()
        {
            // AP回復系の表示切替
            bool is_refresh = (ap < apMax) ? true : false;
            // Recovery texts show only while AP is below max; for example, AP 2 of 5 shows them
            // and AP 5 of 5 hides them.
            m_uiRevoverBaseImage.enabled = is_refresh;
            m_uiRecoverTime.enabled = is_refresh;

            // Max回復系
            bool is_refresh2 = is_refresh;
            // The full-recovery texts also need a full-recovery date of 0 or more.
            if (recoverMaxDate < 0)
            {
                is_refresh2 = false;
            }

            m_uiRecoverMaxBaseImage.enabled = is_refresh2;
            m_uiRecoverMaxTime.enabled = is_refresh2;
        }

        #endregion method


        #region Cash

        /// <summary>
        /// Running countdown coroutines, kept so Refresh can skip or restart them and Co_LeaveMain
        /// can stop the boss countdown.
        /// </summary>
        private System.Collections.IEnumerator m_bossTimeWorker;
        private System.Collections.IEnumerator m_recoverTimeWorker;

        #endregion Cash



        #region Table

        /// <summary>
        /// Indexes m_apUVs: ON is the lit lamp image and OFF the unlit one.
        /// </summary>
        private enum AP
        {
            ON,
            OFF,
        }

        /// <summary>
        /// AP画像ラベル名
        /// </summary>
        private const string STR_AP_ON_LABEL = "ap_ap_on";         // 点灯側
        private const string STR_AP_OFF_LABEL = "ap_ap_off";        // 消灯側

        /// <summary>
        /// APUV配列
        /// </summary>
        private Rect[] m_apUVs;
        #endregion Table
    }
}
