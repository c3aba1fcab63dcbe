/*
 * The top list of the PVP detail screen. It builds a vertical scroll list from the part types in
 * the detail setting's TopMenuPartSettings, gives each part the menu's ranking data and deadline,
 * and routes every part's click callbacks to this menu's own handlers. Co_Rebuild first frees the
 * previous parts through Co_Destroy. It then loads, fills, rebuilds and places each part in order,
 * stacking them from top to bottom. m_partsItemList keeps each part with the type it was loaded
 * as, so Co_Destroy can free it by that type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using static LanbeTix.Math;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// PVPランキングの詳細の上に表示されるリスト
    /// </summary>
    public class PvpDetailTop : PvpDetailMenuBase
    {
        /// <summary>メインのScrollSupport</summary>
        [SerializeField]
        private LayoutUGUIScrollSupport m_scrollSp = null;

        /// <summary>部品リスト</summary>
        private List<KeyValuePair<UIAssetManager.Type, PvpDetailItemBase>>
            m_partsItemList = new List<KeyValuePair<UIAssetManager.Type, PvpDetailItemBase>>();

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="uvMan"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // 自分自身が入れているAbsoluteLayoutの取得
            this.m_animInOutAbs = layout.FindViewByExId("root_1_top_list") as AbsoluteLayout;

            // Returns true regardless of the base result; the lookup above leaves m_animInOutAbs
            // null if no view has that id.
            return true;
        }

        /// <summary>
        /// 再開生成コルーチン
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Co_Restart()
        {
            // Restart has no work here, so the count is raised and lowered straight away.
            AddRefreshCount();

            SubRefreshCount();

            yield break;
        }

        /// <summary>
        /// 破棄生成コルーチン
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            // Frees every part while the refresh count is held, so the count drops only after all
            // prefabs are released.
            yield return StartCoroutine(Co_Destroy());

            SubRefreshCount();
        }

        /// <summary>
        /// リスト再構築コルーチン
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Co_Rebuild()
        {
            // リストの破棄
            yield return StartCoroutine(Co_Destroy());

            // リストの作成
            this.m_scrollSp.ContentSize = Vector2.zero;
            // offset tracks where the next part's top edge goes; contentSize grows to cover all
            // parts placed so far.
            Vector2 offset = Vector2.zero;
            Vector2 contentSize = Vector2.zero;
            // With no detail setting, no parts are built and the content size ends at zero.
            if (null != PvpDetail.DetailRoot.DetailSetting)
            {
                for (int i = 0; i < PvpDetail.DetailRoot.DetailSetting.TopMenuPartSettings.Count; i++)
                {
                    var uiType = PvpDetail.DetailRoot.DetailSetting.TopMenuPartSettings[i];
                    // UNDEFINED entries are skipped and leave no gap in the stack.
                    if (uiType == UIAssetManager.Type.UNDEFINED) { continue; }

                    PvpDetailItemBase itemObj = null;
                    // The loader hands the instance to the callback. itemObj is read only after
                    // the yield returns, and the loaded object must carry a PvpDetailItemBase
                    // component.
                    yield return StartCoroutine(Co_LoadUIObjectPref(uiType, (loadObj) =>
                        {
                            itemObj = loadObj.GetComponent<PvpDetailItemBase>();
                            return;
                        }, true));

                    // The data is assigned before Rebuild because the part's properties read
                    // netData during its rebuild and display.
                    itemObj.endDataString = this.m_endDataString;
                    itemObj.netData = this.m_netRankingData;
                    itemObj.relationalNetData = this.m_netRelationalRankingDatas;
                    itemObj.isTotalPoint = PvpDetail.DetailRoot.DetailSetting.IsTotalPoint;
                    itemObj.Rebuild();
                    // Waits one frame at a time until the part's rebuild clears isRefreshing_.
                    // With the base Co_Rebuild this exits immediately.
                    while(itemObj.isRefreshing_)
                    {
                        yield return null;
                    }
                    itemObj.UpdateDisplay();

                    // ボタンイベント登録
                    itemObj.onClickRanking = this.OnClick_Ranking;
                    // With the assignment above, every part receives all eight callbacks, whether
                    // or not it has a matching button.
                    itemObj.onClickFriendRanking = this.OnClick_FriendRanking;
                    itemObj.onClickHistory = this.OnClick_History;
                    itemObj.onClickWebManual = this.OnClick_WebManual;
                    itemObj.onClickWebRewardPoint = this.OnClick_WebRewardPoint;
                    itemObj.onClickWebRewardRank = this.OnClick_WebRewardRank;
                    itemObj.onClickGoShopPt = this.OnClick_GoShopPt;
                    itemObj.onClickWebExchange = this.OnClick_WebExchange;

                    // 表示登録
                    this.m_scrollSp.AddView(itemObj.gameObject, offset.x + (itemObj.size.x * 0.5f), offset.y + (itemObj.size.y * 0.5f));
                    // The load type is stored with the part so Co_Destroy can free it under the
                    // same key.
                    this.m_partsItemList.Add(new KeyValuePair<UIAssetManager.Type, PvpDetailItemBase>(uiType, itemObj));

                    // Parts stack downward, each placed at its centre. For example, with heights
                    // 100 and 200 and widths 640 and 600, the centres land at y 50 and y 200. The
                    // content size then ends as 640 by 300: the widest width and the summed
                    // height.
                    offset.y += itemObj.size.y;
                    if (contentSize.x < itemObj.size.x) { contentSize.x = itemObj.size.x; }
                    contentSize.y += itemObj.size.y;
                }
            }
            // Set once after the loop; it stays zero while the list is being built.
            this.m_scrollSp.ContentSize = contentSize;
        }

        /// <summary>
        /// 破棄生成コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator Co_Destroy()
        {
            // Frees parts one at a time, waiting for each before starting the next.
            for (int i = 0; i < this.m_partsItemList.Count; i++)
            {
                yield return StartCoroutine(Co_FreePrefab(this.m_partsItemList[i].Key, this.m_partsItemList[i].Value.gameObject));
            }
            // The list is cleared only after every free has finished, so the next build starts
            // from an empty list.
            this.m_partsItemList.Clear();
        }
    }
}
