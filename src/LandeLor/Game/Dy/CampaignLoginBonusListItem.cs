/*
 * Shows one day cell of a login-bonus calendar. SetupData copies a login count, flags and the
 * first entry of an item list into public fields. UpdateDisplay then pushes those fields onto the
 * attached item icon, onto a day-number image picked by texture UV name, and onto the sub-views
 * found in InitializeFromLayout. The item icon is not created here: a caller hands it in with
 * AttachItemIcon and takes it back with DetachItemIcon. PlayGetDemo runs a coroutine that plays
 * the today animation and then reveals the get mark, SkipGetDemo can cut it short, and
 * isPlayingDemo stays true until that coroutine ends.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// カレンダーのリストビュー
    /// </summary>
    public class CampaignLoginBonusListItem : UIObject
    {
        /// <summary>
        /// Anchor under which AttachItemIcon parents the handed-in icon.
        /// </summary>
        [SerializeField]
        private RectTransform   m_attachItem = null;
        [SerializeField]
        private RawImageEx      m_uiDays = null;

        /// <summary>
        /// Kept from InitializeFromLayout so UpdateDisplay can look up day-number UVs;
        /// UpdateDisplay uses it without a null check whenever m_uiDays is set, so initialization
        /// must come first.
        /// </summary>
        private TexUVListManager m_uvMgr = null;
        private CmnItemItem     m_uiItemIcon= null;
        
        /// <summary>
        /// Null when this item's rect transform does not map to an AbsoluteLayout; then every
        /// sub-view below stays null and isVisible reads false.
        /// </summary>
        private AbsoluteLayout  m_absRoot = null;
        private AbsoluteLayout  m_absGetAnim =null;
        private ViewBase        m_vbGet = null;
        private ViewBase        m_vbNext = null;

        /// <summary>
        /// Data fields written by SetupData and read by UpdateDisplay; an itemID of -1 means the
        /// day has no item.
        /// </summary>
        public int              days = 0;
        public int              itemID = -1;
        public int              itemQuantity = 0;
        public bool             doneGet = false;
        public bool             isToday = false;
        public bool             isNext = false;

        /// <summary>
        /// Set by SkipGetDemo and polled each frame by Co_GetDemo's wait loop.
        /// </summary>
        private bool            m_isSkipDemo = false;
        /// <summary>
        /// Holds the running Co_GetDemo enumerator; it is non-null from PlayGetDemo until the
        /// coroutine clears it at its end.
        /// </summary>
        private IEnumerator     m_workDemo = null;

        /// <summary>
        /// The day is zero-padded to at least two digits, so days 3 gives "log_cam_num_03" and days
        /// 12 gives "log_cam_num_12".
        /// </summary>
        private const string TEX_FORMAT = "log_cam_num_{0:D2}";
        /// <summary>
        /// Reused by UpdateDisplay on every call instead of building a new string builder each
        /// time.
        /// </summary>
        private StringBuilder  m_tempStr = new StringBuilder(TEX_FORMAT.Length + 8);

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            m_uvMgr = uvMan;

            m_absRoot = layoutRuntime.FindViewBase(rectTransform) as AbsoluteLayout;
            if (m_absRoot != null)
            {
                // Each view is looked up by id under the root; a missing id leaves its field null,
                // and UpdateDisplay then skips that view.
                m_absGetAnim = m_absRoot.FindViewById("today_anim") as AbsoluteLayout;
                m_vbGet = m_absRoot.FindViewById("get");
                m_vbNext = m_absRoot.FindViewById("next");
            }

            return true;
        }

        public override IEnumerator Co_Restart()
        {
            // The reset is bracketed by the refresh counter so callers polling it wait until the
            // fields are back to the empty-list values SetupData would give.
            AddRefreshCount();
            days = 0;
            itemID = -1;
            itemQuantity = 0;
            doneGet = false;
            isNext = false;
            SubRefreshCount();
            yield break;
        }

        public override IEnumerator Co_Clear()
        {
            // Nothing to release here; the calls only keep the refresh counter balanced.
            AddRefreshCount();
            SubRefreshCount();
            yield break;
        }

        public CmnItemItem itemIcon{ get { return m_uiItemIcon; } }

        /// <summary>カレンダー日付ボタンの表示切替</summary>
        public bool isVisible
        {
            get { return m_absRoot != null ? m_absRoot.enabled : false; }
            set
            {
                if(m_absRoot != null)
                    m_absRoot.enabled = value;
            }
        }

        /// <summary>獲得演出再生中か</summary>
        public bool isPlayingDemo{ get { return m_workDemo != null; } }

        /// <summary>
        /// Only the first entry of _itemList is used. An empty list gives itemID -1 and quantity 0,
        /// and a null list throws at Count.
        /// </summary>
        public void SetupData(int _loginCount, System.Collections.Generic.List<NetGetItemData> _itemList ,
            bool _doneGet = false, bool _isToday = false, bool _isNext = false)
        {
            NetGetItemData itemData = null;
            if (0 < _itemList.Count)
            {
                itemData = _itemList[0];
            }

            // ログイン日数
            days = _loginCount;
            // アイテムアイコン
            itemID = (itemData != null) ? itemData.itemID : -1;
            // アイテム数
            itemQuantity = (itemData != null) ? itemData.quantity : 0;            
            // 獲得済
            doneGet = _doneGet;
            // 当日
            isToday = _isToday;
            // 未獲得
            isNext = _isNext;
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public void UpdateDisplay()
        {
            // Icon settings are reapplied on every call because the icon is handed in from
            // outside; touch is turned off on it.
            if(m_uiItemIcon != null)
            {
                m_uiItemIcon.itemID = itemID;
                m_uiItemIcon.itemNum = itemQuantity;
                m_uiItemIcon.isAlwaysVisibleQuantity = false;
                m_uiItemIcon.SetEnableTouch(false);
                m_uiItemIcon.UpdateDisplay();
            }

            if (m_uiDays != null)
            {
                m_tempStr.Clear();
                m_tempStr.AppendFormat(TEX_FORMAT, days);
                // A missing UV entry gives an empty Rect, so the image shows nothing rather than a
                // number left from an earlier call.
                TexUVData uvd = m_uvMgr.GetUVData(m_tempStr.ToString());
                m_uiDays.uvRect = (uvd != null) ?  LayoutUGUIUtility.MakeUnityUVRect(uvd) : new Rect();
            }

            if (m_absGetAnim != null)
            {
                // The today animation is shown only on today's cell and is parked in its "st_wait"
                // state until PlayGetDemo runs.
                m_absGetAnim.enabled = isToday;
                if (m_absGetAnim.enabled)
                {
                    m_absGetAnim.StartAllAnimGoStop("st_wait", "st_wait");
                }
            }

            if (m_vbGet != null)
            {
                m_vbGet.enabled = doneGet;
            }

            if (m_vbNext != null)
            {
                m_vbNext.enabled = isNext;
            }
        }

        /// <summary>
        /// Stopping any running demo first means only one Co_GetDemo runs at a time; the old
        /// enumerator is then replaced.
        /// </summary>
        public void PlayGetDemo()
        {
            if (m_workDemo != null)
            {
                StopCoroutine(m_workDemo);
            }
            m_workDemo = Co_GetDemo();
            StartCoroutine(m_workDemo);
        }

        /// <summary>
        /// 獲得演出開始
        /// </summary>
        /// <returns></returns>
        private IEnumerator Co_GetDemo()
        {
#pragma warning disable 0219
            bool result = true;
#pragma warning restore 0219

            m_isSkipDemo = false;

            // The get mark is hidden during the animation and shown again only after it.
            if (m_vbGet != null)
            {
                m_vbGet.enabled = false;
            }

            // m_absGetAnim is used without a null check, so a cell that plays the demo needs a
            // "today_anim" view.
            m_absGetAnim.StartAllAnimGoStop("go_in");
            // Waits one frame at a time while every animation is still playing, and stops early
            // once SkipGetDemo has set the flag.
            while (m_absGetAnim.IsPlayingAll() == result && m_isSkipDemo == false)
            {
                yield return null;
            }
            // Whether it finished or was skipped, the animation jumps to its "st_in" end state.
            m_absGetAnim.StartAllAnimGoStop("st_in", "st_in");

            if (m_vbGet != null)
            {
                m_vbGet.enabled = true;
            }

            // Clearing this makes isPlayingDemo false, which is what the window polls.
            m_workDemo = null;
        }

        public void SkipGetDemo()
        {
            m_isSkipDemo = true;
        }

        /// <summary>
        /// A null icon is ignored, so any icon already attached stays.
        /// </summary>
        public void AttachItemIcon(CmnItemItem _itemIcon)
        {
            if (_itemIcon == null)
            {
                return;
            }
            m_uiItemIcon = _itemIcon;
            // 親付け
            AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachItem) as AbsoluteLayout;
            DyUtility.SetParent(m_attachItem, attachAbs, m_uiItemIcon.transform, false);
        }

        /// <summary>
        /// The reference is cleared before unparenting so the icon belongs to the caller. The
        /// result is null when no icon was attached.
        /// </summary>
        public CmnItemItem DetachItemIcon()
        {
            CmnItemItem item = m_uiItemIcon;
            m_uiItemIcon = null;
            if (item != null)
            {
                item.transform.SetParent(null, false);
            }

            return item;
        }
    }
}
