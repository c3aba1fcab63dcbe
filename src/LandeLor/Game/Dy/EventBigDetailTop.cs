/*
 * Builds the top menu of the event detail screen as a vertical stack of part prefabs inside a
 * scroll view. Co_Rebuild first frees the parts from the previous build through Co_Destroy. It
 * then loads one prefab for each non-UNDEFINED type in the detail setting's TopMenuPartSettings.
 * Each part receives the ranking data held by the base class, and the loop waits for that part's
 * own rebuild to finish. The part's click callbacks are then wired to this menu's handlers, and it
 * is placed below the previous part. Co_Restart and Co_Clear wrap their work in AddRefreshCount
 * and SubRefreshCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class EventBigDetailTop : EventBigDetailMenuBase
	{
		[SerializeField]
		private LanbeTix.Gfx.LayoutUGUIScrollSupport m_scrollSp;

		/// <summary>
		/// Pairs each placed part with the asset type it was loaded by, so Co_Destroy can free it
		/// under the same type. The list is emptied after freeing, so it only ever holds parts from
		/// the latest rebuild.
		/// </summary>
		private List<KeyValuePair<LandeLor.Game.Common.UIAssetManager.Type, EventBigDetailItemBase>> m_partsItemList = new List<KeyValuePair<LandeLor.Game.Common.UIAssetManager.Type, EventBigDetailItemBase>>();

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// The cast yields null if the view found under this ex id is not an AbsoluteLayout.
			this.m_animInOutAbs = (layout.FindViewByExId("root_1_top_list") as LanbeTix.Gfx.AbsoluteLayout);
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// Raises and lowers the refresh count in the same step, so the count ends where it
			// started.
			this.AddRefreshCount();
			this.SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			// The count stays raised until every part has been freed.
			yield return base.StartCoroutine(this.Co_Destroy());
			this.SubRefreshCount();
			yield break;
		}

		protected override IEnumerator Co_Rebuild()
		{
			// Old parts must go first; otherwise they would stay in both the scroll view and
			// m_partsItemList alongside the new ones.
			yield return base.StartCoroutine(this.Co_Destroy());
			this.m_scrollSp.ContentSize = Vector2.zero;
			Vector2 offset = Vector2.zero;
			Vector2 contentSize = Vector2.zero;
			// With no DetailSetting, no part is built and the content size stays zero.
			if (null != EventBigDetail.DetailRoot.DetailSetting)
			{
				for (int i = 0; i < EventBigDetail.DetailRoot.DetailSetting.TopMenuPartSettings.Count; i++)
				{
					LandeLor.Game.Common.UIAssetManager.Type uiType = EventBigDetail.DetailRoot.DetailSetting.TopMenuPartSettings[i];
					// UNDEFINED entries are skipped and take up no space in the stack.
					if (uiType != LandeLor.Game.Common.UIAssetManager.Type.UNDEFINED)
					{
						EventBigDetailItemBase eventBigDetailItemBase = null;
						// The callback fills the local variable, and the wait makes sure it is set
						// before the lines below read it. Each listed prefab must carry an
						// EventBigDetailItemBase component.
						yield return base.StartCoroutine(base.Co_LoadUIObjectPref(uiType, delegate(GameObject loadObj)
						{
							eventBigDetailItemBase = loadObj.GetComponent<EventBigDetailItemBase>();
						}, true));
						// All data and the total-point flag are assigned before Rebuild is called.
						eventBigDetailItemBase.endDataString = this.m_endDataString;
						eventBigDetailItemBase.netData = this.m_netRankingData;
						eventBigDetailItemBase.relationalNetData = this.m_netRelationalRankingDatas;
						eventBigDetailItemBase.isTotalPoint = EventBigDetail.DetailRoot.DetailSetting.IsTotalPoint;
						eventBigDetailItemBase.Rebuild();
						// Polls once per frame until the part finishes refreshing, so parts are
						// built strictly one after another.
						while (eventBigDetailItemBase.isRefreshing_)
						{
							yield return null;
						}
						eventBigDetailItemBase.UpdateDisplay();
						eventBigDetailItemBase.onClickRanking = new Action(this.OnClick_Ranking);
						eventBigDetailItemBase.onClickFriendRanking = new Action(this.OnClick_FriendRanking);
						eventBigDetailItemBase.onClickHistory = new Action(this.OnClick_History);
						eventBigDetailItemBase.onClickWebManual = new Action(this.OnClick_WebManual);
						eventBigDetailItemBase.onClickWebRewardPoint = new Action(this.OnClick_WebRewardPoint);
						eventBigDetailItemBase.onClickWebRewardRank = new Action(this.OnClick_WebRewardRank);
						eventBigDetailItemBase.onClickGoShopPt = new Action(this.OnClick_GoShopPt);
						eventBigDetailItemBase.onClickWebExchange = new Action(this.OnClick_WebExchange);
						// AddView takes the part's centre, so half the size is added to the
						// top-left offset. For example, a 640x200 part at offset (0,0) is centred
						// at (320,100), and a 300-high part after it is centred at y 350. offset.x
						// never changes, so every part is left-aligned.
						this.m_scrollSp.AddView(eventBigDetailItemBase.gameObject, offset.x + eventBigDetailItemBase.size.x * 0.5f, offset.y + eventBigDetailItemBase.size.y * 0.5f);
						this.m_partsItemList.Add(new KeyValuePair<LandeLor.Game.Common.UIAssetManager.Type, EventBigDetailItemBase>(uiType, eventBigDetailItemBase));
						float offsetY = offset.y;
						Vector2 vector = eventBigDetailItemBase.size;
						offset.y = offsetY + vector.y;
						// Content width is the widest part and height is the sum of heights; parts
						// of 640x200 and 600x300 give a 640x500 content size.
						if (contentSize.x < eventBigDetailItemBase.size.x)
						{
							contentSize.x = eventBigDetailItemBase.size.x;
						}
						float contentHeight = contentSize.y;
						vector = eventBigDetailItemBase.size;
						contentSize.y = contentHeight + vector.y;
					}
				}
			}
			// Set only after the loop, so the content size stays zero while parts are still
			// loading.
			this.m_scrollSp.ContentSize = contentSize;
			yield break;
		}

		private IEnumerator Co_Destroy()
		{
			for (int i = 0; i < this.m_partsItemList.Count; i++)
			{
				yield return base.StartCoroutine(this.Co_FreePrefab(this.m_partsItemList[i].Key, this.m_partsItemList[i].Value.gameObject));
			}
			this.m_partsItemList.Clear();
			yield break;
		}
	}
}
