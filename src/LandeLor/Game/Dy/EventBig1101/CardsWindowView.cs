/*
 * Card-drawing window. Co_Restart splits m_getMoney into up to DropNum display-only item entries
 * with jittered amounts, loads a CmnItemItem into each tap slot found in the layout, and resets
 * the drop counters. Each OnClick_Item adds a random amount to a meter; reaching 100 reveals the
 * next slot. A controller polls isAllDrop and isPlayingTapAnims, then calls PlayFinalTapAnim for
 * the ending animation and sound. SetGetMoney has to be called before Co_Restart, because the
 * split reads m_getMoney.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1101 {
    public class CardsWindowView : UIObject {
        /// <summary>
        /// These tuning values are not serialized, so they keep their code defaults unless set from
        /// code.
        /// </summary>
        [System.NonSerialized] public int DropNum = 6;
        [System.NonSerialized] public int TapAddValMin = 10;
        [System.NonSerialized] public int TapAddValMax = 30;
        [System.NonSerialized] public float DropRandScale = 0.2f;

        /// <summary>
        /// Number of tap slots found in the layout; it caps how many drops can be shown.
        /// </summary>
        protected int dropLogicMax {
            get { return (m_absLytTapItemList != null) ? m_absLytTapItemList.Count : 0; }
        }

        private AbsoluteLayout m_absLytRoot;
        private AbsoluteLayout m_absLytTapAnim;
        private List<AbsoluteLayout> m_absLytTapItemList;
        private int m_dropedCount;
        /// <summary>
        /// Tap meter, kept between 0 and 99 after each OnClick_Item.
        /// </summary>
        private int m_dropControlVal;
        private int m_getMoney;
        private List<NetGetItemData> m_getDataList = new List<NetGetItemData>();
        private List<CmnItemItem> m_cmnItemList = new List<CmnItemItem>();
        private OpenEventSoundSetting m_soundSetting;

        /// <summary> 全選択ボタン押下時 </summary>
        public System.Action onClickAllSelect { get; set; }
        public OpenEventSoundSetting soundSetting { get { return m_soundSetting; } }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
            base.InitializeFromLayout(layout, uvMan);

            // 各種内部ビューの取得
            m_absLytRoot = layout.FindViewByExId("root_1_tap02_layout_root") as AbsoluteLayout;
            m_animInOutAbs = layout.FindViewByExId("root_1_tap02_pict_01") as AbsoluteLayout;
            m_absLytTapAnim = layout.FindViewByExId("sw_tap02_pict_pict_02") as AbsoluteLayout;

            // 取得ビューの Index アクセス可能なリスト化
            m_absLytTapItemList = new List<AbsoluteLayout>();
            // 決め打ちでリスト化しとるで。 先に数値合わせしない loop は少々、 無限ループ的な危険性もありなので
            for (int i = 0; i < 100; ++i) {
                // Builds ids "root_1_tap02_tap_01", "_02" and so on, stopping at the first id that
                // is not an AbsoluteLayout. A slot without an "icon_item" child is skipped while
                // scanning continues, so list positions can lag behind the id numbers.
                string strId = string.Format("root_1_tap02_tap_{0:D2}", i + 1);
                var viewGet = layout.FindViewByExId(strId);
                if (viewGet is AbsoluteLayout) {
                    var absLytTap = viewGet as AbsoluteLayout;
                    var viewAtch = absLytTap.FindViewById("icon_item");
                    if (viewAtch is AbsoluteLayout) {
                        m_absLytTapItemList.Add(viewAtch as AbsoluteLayout);
                    }
                }
                else {
                    break;
                }
            }

            return true;
        }

        public override IEnumerator Co_Restart() {
            AddRefreshCount();

            // 配置するドロップアイテムのゲーム内表示用のダミー データ撒き作成
            // このカード引きウインドウの画面構成用の情報となので、サーバーから来てるデータではない
            m_getDataList.Clear();
            m_cmnItemList.Clear();
            // iNum is the smaller of DropNum and the slot count.
            int iNum = (DropNum <= dropLogicMax) ? DropNum : dropLogicMax;
            int remMoney = m_getMoney;
            // Example: with m_getMoney 1000 and iNum 6, divMoney is 166. The jitter is divMoney
            // times a value in [-0.1, 0.1). For Random.value 0.75, rnd is 166 × 0.05 = 8.3, so mny
            // is 174, which is truncated to 170 by the divide-and-multiply by 10.
            int divMoney = m_getMoney / iNum;
            for (int i = 0; i < iNum; ++i) {
                float rnd = divMoney * (Random.value * DropRandScale - (DropRandScale * 0.5f));
                int mny = divMoney + (int)rnd;
                mny /= 10;
                mny *= 10;

                NetGetItemData dat = new NetGetItemData();
                // The last entry takes whatever remains, so the quantities always sum to
                // m_getMoney.
                dat.quantity = (i < iNum - 1) ? mny : remMoney;
                dat.itemID = 2900010;
                remMoney -= mny;
                m_getDataList.Add(dat);
            }

            // ゲーム内表示用データ撒き から I/F の叩き瀬じゃないカードアイテムの生成
            if (m_absLytTapItemList != null && m_absLytTapItemList.Count >= iNum) {
                // Because iNum never exceeds the slot count, this check holds whenever slots
                // exist. A slot without a RectTransform is skipped, so m_cmnItemList can end up
                // shorter than m_getDataList.
                for (int i = 0; i < iNum; ++i) {
                    // CmnItemItem の親に使える AbsoluteLayout を準備
                    RectTransform rtfAttach = null;
                    AbsoluteLayout absLytAttach = m_absLytTapItemList[i];
                    if (absLytAttach != null) {
                        rtfAttach = layoutRuntime.FindRectTransform(absLytAttach);
                    }
                    if (null == rtfAttach) {
                        continue;
                    }

                    // アイテムの生成
                    CmnItemItem cmnItm = null;
                    // 生成を待って、出来たら 配列に詰めるだけのシンプル化ハンドラー
                    yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (GameObject loadObj) => { cmnItm = loadObj.GetComponent<CmnItemItem>(); }, true)
                    );
                    cmnItm.SetEnableTouch(false); // タッチ無効化
                    cmnItm.itemID = m_getDataList[i].itemID;
                    cmnItm.itemNum = m_getDataList[i].quantity;
                    cmnItm.UpdateDisplay();
                    m_cmnItemList.Add(cmnItm);

                    // CmnItemItem を AbsoluteLayout の子に入れ込む
                    DyUtility.SetParent(rtfAttach, absLytAttach, cmnItm.transform, false);
                }
            }
            
            // Counters reset only after the items are placed. The root returns to its default
            // animations, and the tap loop is set to "st_in".
            m_dropedCount = 0;
            m_dropControlVal = 0;
            m_absLytRoot.StartAllAnimDefault();
            m_absLytTapAnim.StartSiblingAnimGoStop("st_in");

            yield return null;

            SubRefreshCount();
            yield break;
        }

        public override IEnumerator Co_Clear() {
            AddRefreshCount();

            // 生成した カードアイテム 解放
            if (m_cmnItemList != null) {
                // Releases each created item, waiting for each release in turn; Co_Restart clears
                // the list again at its start.
                for (int i = 0; i < m_cmnItemList.Count; ++i) {
                    var cmnItm = m_cmnItemList[i];
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, cmnItm.gameObject));
                }
            }

            SubRefreshCount();
            yield break;
        }

        protected override IEnumerator Co_AppearMain() {
            AddTransitionCount();

            // 起動
            if (m_absLytRoot != null) {
                // Waits one frame, then waits while m_animInOutAbs plays.
                m_animInOutAbs.StartSiblingAnimIn();
                yield return null;
                while (m_animInOutAbs.IsPlaying()) {
                    yield return null;
                }
            }

            SubTransitionCount();
        }

        protected override IEnumerator Co_LeaveMain() {
            AddTransitionCount();

            // 終了
            if (m_absLytRoot != null) {
                // ダイヴァワールド共通の演出の起動
                m_absLytRoot.StartAllAnimOut();
                // All root animations are started, but only m_animInOutAbs is polled for the end.
                yield return null;
                while (m_animInOutAbs.IsPlaying()) {
                    yield return null;
                }
            }

            SubTransitionCount();
        }

        /// <summary>
        /// Compares against the entry count; with no entries, this is true immediately.
        /// </summary>
        public bool isAllDrop {
            get { return m_dropedCount >= m_getDataList.Count; }
        }

        /// <summary>
        /// StateControl で制御される、 ウインドウ内演出 何も再生されてないです？
        /// </summary>
        public bool isPlayingTapAnims {
            // True while any slot that has an entry is still animating, or while the tap loop's
            // siblings are playing.
            get {
                // カードウインドウ下部の タップ導線 
                for (int i = 0; i < m_getDataList.Count; ++i) {
                    var absLytAtachCard = m_absLytTapItemList[i];
                    if (absLytAtachCard.IsPlaying()) {
                        return true;
                    }
                }
                // 全タップ中の タップ導線 ループ演出
                return m_absLytTapAnim.IsPlayingSibling();
            }
        }


        public void SetGetMoney(int _money) {
        m_getMoney = _money;
        }

        public void SetSoundSetting(OpenEventSoundSetting _soundSetting) {
            m_soundSetting = _soundSetting;
        }

        /// <summary>
        /// The go/stop labels come from the base class.
        /// </summary>
        public void PlayFinalTapAnim() {
            m_absLytTapAnim.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

            // 最終演出用の SE を抜く
            if(soundSetting != null) {
                OpenEventSoundSetting.Data soundData = soundSetting.GetSoundSetting("Se_CardsEnd");
                if (null != soundData) {
                    OpenEventSoundSetting.PlaySimple(soundSetting, soundData);
                }
            }
        }

        // ===== クリックハンドラー =====

        public void OnClick_Item() {
            // Taps after the last drop are ignored.
            if(m_dropedCount >= m_getDataList.Count) {
                return;
            }

            bool bDrop = false;
            // Random.Range with int arguments excludes the upper bound, so the +1 makes 30
            // reachable. Example: a meter of 85 plus 20 gives 105, which drops an item and leaves
            // 5. Starting from 0, a drop takes 4 to 10 taps.
            m_dropControlVal += Random.Range(TapAddValMin, TapAddValMax + 1);
            if(m_dropControlVal >= 100) { // 100以上の場合は100引いてアイテムドロップ
                bDrop = true;
                m_dropControlVal = m_dropControlVal - 100;
            }

            // タップ歓迎アニメ 常に中断再生
            m_absLytTapAnim.StartSiblingAnimGoStop("go_in", "st_in");

            // タップ時の SE を抜く
            if (soundSetting != null) {
                OpenEventSoundSetting.Data soundData = soundSetting.GetSoundSetting("Se_CardsTap");
                if (null != soundData) {
                    OpenEventSoundSetting.PlaySimple(soundSetting, soundData);
                }
            }

            // The tap animation and sound play on every tap; only the slot reveal depends on the
            // drop.
            if (bDrop) {
                // アイテムドロップアニメ
                int setIndex = m_dropedCount;
                // Slots are revealed in order 0, 1, 2, and so on, matching the entries built in
                // Co_Restart.
                m_absLytTapItemList[setIndex].StartAnimIn();
                m_dropedCount++;
            }
        }
    }
}
