/*
 * Runs a tap-to-drop reward screen in which received items are revealed one at a time in numbered
 * tap slots as the player taps. InitializeFromLayout must run first to find the root, the
 * animation views and one slot view per LoadImageIcon. SetGetItemList followed by Rebuild places
 * item images into slots through m_dropOrders. Co_Restart resets the drop state and nulls that
 * order, so Rebuild must follow a restart before any drop. Each OnClick_Item adds a random amount
 * to a gauge, and reaching 100 drops the next item; the caller uses isAllDrop and
 * isPlayingTapAnims to detect the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1051
{
    public class TurkeyWindowView : UIObject
    {
        #region デバッグ用パラメータ
        /// <summary>
        /// Inclusive bounds of the random amount each tap adds to m_dropControlVal; NonSerialized
        /// keeps Unity from replacing these defaults with inspector values.
        /// </summary>
        [System.NonSerialized]
        public int TapAddValMin = 10;
        [System.NonSerialized]
        public int TapAddValMax = 30;
        #endregion

        /// <summary>
        /// One icon per tap slot; its count becomes m_dropLogicMax, the number of slots and so the
        /// most items that can be shown.
        /// </summary>
        [SerializeField]
        private List<LoadImageIcon> m_loadimgItemList = null;

        List<NetGetItemData> m_getDataList = new List<NetGetItemData>();
        List<bool> m_selectFlagList = new List<bool>();

        AbsoluteLayout m_absLytRoot = null;
        AbsoluteLayout m_absLytTapAnim = null;
        List<AbsoluteLayout> m_absLytTapItemList = null;

        System.Action m_onClickAllSelect = null;
        public System.Action onClickAllSelect
        {
            get { return m_onClickAllSelect; }
            set { m_onClickAllSelect = value; }
        }

        /// <summary>
        /// m_dropCount counts dropped items and indexes the next one, m_dropControlVal is the tap
        /// gauge that triggers a drop at 100, and m_dropOrders maps item index to slot index.
        /// </summary>
        int m_dropLogicMax = 0;
        int m_dropCount = 0;
        int m_dropControlVal = 0;
        List<int> m_dropOrders = null;

        OpenEventSoundSetting m_soundSetting = null;
        public OpenEventSoundSetting soundSetting { get { return m_soundSetting; } }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_absLytRoot = layout.FindViewByExId("root_1_tap02_layout_root") as AbsoluteLayout;
            m_animInOutAbs = layout.FindViewByExId("root_1_tap02_pict_01") as AbsoluteLayout;
            m_absLytTapAnim = layout.FindViewByExId("sw_tap02_pict_pict_02") as AbsoluteLayout;

            m_absLytTapItemList = new List<AbsoluteLayout>();

            // The layout needs one slot view per icon, named with a two-digit suffix starting at
            // 01; i = 0 formats as root_1_tap02_tap_01.
            m_dropLogicMax = m_loadimgItemList.Count;
            for (int i = 0; i < m_dropLogicMax; i++)
            {
                string exIdBase = string.Format("root_1_tap02_tap_{0:D2}", i + 1);
                AbsoluteLayout absLyt = layout.FindViewByExId(exIdBase) as AbsoluteLayout;
                m_absLytTapItemList.Add(absLyt);
            }

            return true;
        }

        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();

            m_selectFlagList = new List<bool>();
            for (int i = 0; i < m_absLytTapItemList.Count; ++i)
            {
                m_selectFlagList.Add(false);
            }

            m_dropCount = 0;
            m_dropControlVal = 0;
            // Rebuild must run again before a tap can drop an item or isPlayingTapAnims is read,
            // since both index this list.
            m_dropOrders = null;

            m_absLytRoot.StartAllAnimDefault();
            m_absLytTapAnim.StartSiblingAnimGoStop("st_in");

            yield return null;

            SubRefreshCount();
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            foreach (LoadImageIcon ldimg in m_loadimgItemList)
                ldimg.RemoveImage();

            SubRefreshCount();
            yield break;
        }

        protected override IEnumerator Co_AppearMain()
        {
            AddTransitionCount();

            // One frame is yielded after starting the in-animation so IsPlaying reflects it, then
            // the loop polls until it ends.
            if (m_absLytRoot != null)
            {
                m_animInOutAbs.StartAnimIn();
                yield return null;
                while (m_animInOutAbs.IsPlaying())
                    yield return null;
            }

            SubTransitionCount();
        }

        protected override IEnumerator Co_LeaveMain()
        {
            AddTransitionCount();

            if (m_absLytRoot != null)
            {
                // Starts the out-animation on the whole root but waits only on m_animInOutAbs.
                m_absLytRoot.StartAllAnimOut();
                yield return null;
                while (m_animInOutAbs.IsPlaying())
                    yield return null;
            }

            SubTransitionCount();
        }

        /// <summary>
        /// 全てのアイテムがドロップ済み.
        /// </summary>
        public bool isAllDrop
        {
            // Also true for an empty item list, since 0 >= 0.
            get { return m_dropCount >= m_getDataList.Count; }
        }

        /// <summary>
        /// いずれかのタップアニメを再生中.
        /// </summary>
        public bool isPlayingTapAnims
        {
            get
            {
                // Checks only slots holding items, reached through m_dropOrders, then the shared
                // tap animation.
                for (int i = 0; i < m_getDataList.Count; ++i)
                {
                    int tapIdx = m_dropOrders[i];
                    AbsoluteLayout absLyt = m_absLytTapItemList[tapIdx];
                    if (absLyt.IsPlayingAll()) return true;
                }

                return m_absLytTapAnim.IsPlayingSibling();
            }
        }

        public void SetGetItemList(List<NetGetItemData> _dataList)
        {
            m_getDataList.Clear();
            if (_dataList != null)
                m_getDataList.AddRange(_dataList);
        }

        public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
        {
            m_soundSetting = _soundSetting;
        }

        public void Rebuild()
        {
            StartCoroutine(Co_Rebuild());
        }

        private IEnumerator Co_Rebuild()
        {
            isRefreshing_ = true;

            // The order is the identity, so item 0 goes to slot 0, item 1 to slot 1, and so on;
            // the item list must be no longer than the slot count.
            List<int> orders = new List<int>();
            for (int i = 0; i < m_dropLogicMax; ++i)
                orders.Add(i);

            m_dropOrders = new List<int>(orders);
            for (int itmIdx = 0; itmIdx < m_getDataList.Count; ++itmIdx)
            {
                int tapIdx = m_dropOrders[itmIdx];
                m_loadimgItemList[tapIdx].SetItemImage(m_getDataList[itmIdx].itemID, 1);
            }
            // Two frames pass before isRefreshing_ is cleared.
            yield return null;
            yield return null;

            isRefreshing_ = false;
        }

        public void PlayFinalTapAnim()
        {
            m_absLytTapAnim.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL);

            if (m_soundSetting != null)
            {
                OpenEventSoundSetting.Data soundData = m_soundSetting.GetSoundSetting("Takoyaki_Eat");
                if (soundData != null)
                    OpenEventSoundSetting.PlaySimple(m_soundSetting, soundData);
            }
        }

        public void OnClick_Item()
        {
            // Once every item has dropped, taps are ignored with no animation or sound.
            if (m_dropCount >= m_getDataList.Count)
                return;

            bool isChancIn = false;

            // Random.Range on ints excludes its upper bound, hence the +1. With 10 to 30, three
            // taps reach at most 90 and ten taps at least 100, so each drop takes 4 to 10 taps;
            // any excess over 100 is lost in the reset.
            m_dropControlVal += Random.Range(TapAddValMin, TapAddValMax + 1);
            if (m_dropControlVal >= 100)
            {
                isChancIn = true;
                m_dropControlVal = 0;
            }

            // Tap animation and sound play on every accepted tap, whether or not it drops an item.
            m_absLytTapAnim.StartSiblingAnimGoStop("go_in");

            if (m_soundSetting != null)
            {
                OpenEventSoundSetting.Data soundData = m_soundSetting.GetSoundSetting("Se_TurkeyTap");
                if (soundData != null)
                    OpenEventSoundSetting.PlaySimple(m_soundSetting, soundData);
            }

            if (isChancIn)
            {
                // The item index picks its slot, whose animation reveals the item; incrementing
                // afterwards moves on to the next item.
                int tapIdx = m_dropOrders[m_dropCount];
                m_absLytTapItemList[tapIdx].StartAllAnimGoStop("go_in");
                ++m_dropCount;
            }
        }
    }
}
