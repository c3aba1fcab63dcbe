/*
 * Shows one reward entry: its item name (with a count when more than one), its item image and a
 * received mark. InitializeFromLayout looks up the mark view by id in the runtime layout.
 * UpdateDisplay then pushes the public fields into the UI. Callers set itemID, itemQuantity and
 * isGet before calling UpdateDisplay. It must run after InitializeFromLayout, or the mark is never
 * toggled.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>
	/// 獲得品.
	/// </summary>
    public class CmnTrsrRewardItem : UIObject
    {
        /// <summary>
        /// 獲得品ID.
        /// </summary>
        public int itemID = -1;

        [SerializeField]
        private Text m_uiTitle = null;	// タイトルUI.

        [SerializeField]
        private LoadImageIcon m_uiImage = null;	// 画像表示用UI.

        private ViewBase m_viewGetMark;		// 取得済みマーク.

        public bool isGet;	// 取得済みフラグ.
        public int itemQuantity;   // 取得個数.

        /// <summary>
        /// レイアウトから初期化.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // If the view is not an AbsoluteLayout or has no "reward_get" child, m_viewGetMark
            // stays null and UpdateDisplay skips the mark.
            var absoluteLayout = this.layoutRuntime.FindViewBase(this.rectTransform) as AbsoluteLayout;
            if (absoluteLayout != null)
            {
                this.m_viewGetMark = absoluteLayout.FindViewById("reward_get");
            }

            return true;
        }

        /// <summary>
        /// 獲得品名称.
        /// </summary>
        public string titleText
        {
            get
            {
                string str = string.Empty;

                if (this.itemID != -1)
                {
                    // The name goes to the format as argument 0 and the quantity as argument 1.
                    // For example, quantity 3 uses the multi message, while quantity 1, 0 or a
                    // negative value shows the plain name.
                    if ( this.itemQuantity > 1 ) {
                        str = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("item", "item_name_multi");
                        str = string.Format(str, DyUtility.GetItemName(this.itemID), itemQuantity );
                    } else {
                        str = DyUtility.GetItemName(this.itemID);
                    }
                }

                return str;
            }
        }

        /// <summary>
        /// 表示更新.
        /// </summary>
        public void UpdateDisplay()
        {
            if (this.m_uiTitle != null)
            {
                this.m_uiTitle.text = this.titleText;
            }

            if (this.m_uiImage != null && this.itemID != -1)
            {
                this.m_uiImage.SetItemImage(this.itemID,1);
            }

            if (this.m_viewGetMark != null)
            {
                // The mark's visibility follows isGet directly, so it is hidden again when isGet
                // is false.
                this.m_viewGetMark.enabled = this.isGet;
            }
        }
    }
}
