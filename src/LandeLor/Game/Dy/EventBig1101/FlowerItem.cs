/*
 * List cell showing one item icon inside a button. Co_Restart resets the "pict" animation, loads a
 * CmnItemItem under "icon_item", and clears index and itemData. The caller then sets index and
 * itemData and calls UpdateDisplay, which copies index into the button's BtnIndex so the button's
 * decide routing reports that index. PlayAnim plays the decide animation, and isPlayAnim lets
 * callers wait for it to end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1101 {

    public class FlowerItem : UIObject {
        [SerializeField]
        private BaseMenuBtnParts m_btnParts;

        private AbsoluteLayout m_absLytItemAttach;
        private CmnItemItem m_cmnItem;
        /// <summary> 選択時のコールバック </summary>
        public System.Action<int> onClickSelect { get; set; }

        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan) {
            base.InitializeFromLayout(layout, uvMan);

            // AbsoluteLayout
            m_animInOutAbs = layout.FindViewById("pict") as AbsoluteLayout;
            // Attach point for the loaded item icon.
            m_absLytItemAttach = layout.FindViewById("icon_item") as AbsoluteLayout;     // アイテムのアタッチ先

            return true;
        }

        public override IEnumerator Co_Restart() {
            AddRefreshCount();

            // Returns the cell's animation to its default state before reuse.
            m_animInOutAbs.StartSiblingAnimDefault ();

            // アイテム生成
            m_cmnItem = null;
            // Co_LoadUIObjectPref is waited on, so m_cmnItem is set before it is parented below.
            yield return StartCoroutine(
                Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, 
                    (GameObject loadObj) => { m_cmnItem = loadObj.GetComponent<CmnItemItem>(); }, 
                    true)
            );
            RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytItemAttach);
            DyUtility.SetParent(rtfAttach, m_absLytItemAttach, m_cmnItem.transform, false);

            // 初期化
            index = 0;
            // Until a caller sets the data, UpdateDisplay only sets BtnIndex to 0 and leaves the
            // icon as it is.
            itemData = null;

            SubRefreshCount();
        }

        public override IEnumerator Co_Clear() {
            AddRefreshCount();

            if(null != m_cmnItem) {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_cmnItem.gameObject));
                m_cmnItem = null;
            }

            SubRefreshCount();
            yield break;
        }

        // ===== データアクセッサー =====

        /// <summary> リストでの扱いのため、 どの要素なのかを判断可能にする値を設定する </summary>
        public int index { get; set; }

        /// <summary> 実際の表示データがある時は、こいつに設定する事 </summary>
        public NetCampusExecute.NetCampusGetItemData itemData{ get; set; }


        public bool isPlayAnim {
            get {
                if (m_animInOutAbs != null) {
                    return m_animInOutAbs.IsPlaying();
                }
                return false;
            }
        }

        // ===== シンプル メソッド =====

        /// <summary> index, data に応じた表示の反映をする </summary>
        public void UpdateDisplay() {
            // BtnIndex is updated even when itemData is null.
            m_btnParts.BtnIndex = index;

            // The icon is refreshed only when both the loaded item and the data are present.
            if(null != m_cmnItem && null != itemData) {
                m_cmnItem.itemID = itemData.itemID;
                m_cmnItem.itemNum = itemData.quantity;
                m_cmnItem.UpdateDisplay();
            }
        }

        /// <summary>
        /// Turns touch on or off for the whole cell through its button.
        /// </summary>
        public void SetEnableTouch(bool _isEnable) {
            if(null != m_btnParts) {
                m_btnParts.SetEnableTouch(_isEnable);
            }
        }

        /// <summary>
        /// Plays from "go_bot_on" and stops on "st_bot_decide"; poll isPlayAnim to know when it has
        /// ended.
        /// </summary>
        public void PlayAnim () {
            if (m_animInOutAbs != null) {
                m_animInOutAbs.StartSiblingAnimGoStop ("go_bot_on", "st_bot_decide");
            }
        }
    }
}
