/*
 * Hosts the present selection popup's horizontal scroll. It reads the character list and
 * per-character gift info from the PresentCharaSelectWindow assigned in the inspector. On
 * appearing, it initializes the scroll and widens the content to item width times the number of
 * characters before running the base appear. OnUpdateItem fills each PresentCharaSelectItem with
 * the id, first name and two received flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class PresentCharaSelectWindowView : UIObject
	{
		[SerializeField]
		private PresentCharaSelectWindow m_masterMenu;
		[SerializeField]
		private UnlimitedScroll m_scroll;

		private AbsoluteLayout m_absLytRoot;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			this.m_absLytRoot = layout.FindViewByExId("root_chara_select_pop_layout_root") as AbsoluteLayout;
			this.m_animInOutAbs = layout.FindViewByExId("root_chara_select_pop_chara_select") as AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			base.AddRefreshCount();
			// Plays the default animations of the popup root found in InitializeFromLayout, then
			// waits one frame.
			this.m_absLytRoot.StartAllAnimDefault();
			yield return null;
			base.SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			base.AddRefreshCount();
			yield return base.StartCoroutine(this.m_scroll.Co_Clear());
			base.SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// The item size is read only after Co_Initialize finishes. Width scales with the character
		/// count, so items 200 wide with 6 characters give 1200.
		/// </summary>
		protected override IEnumerator Co_AppearMain()
		{
			base.AddTransitionCount();
			yield return base.StartCoroutine(this.m_scroll.Co_Initialize());
			Vector2 itemSize = this.m_scroll.GetItemSize();
			itemSize.x *= (float)this.m_masterMenu.CharaList.Count;
			this.m_scroll.UpdateContentSize(itemSize);
			yield return base.StartCoroutine(base.Co_AppearMain());
			base.SubTransitionCount();
			yield break;
		}

		protected override IEnumerator Co_LeaveMain()
		{
			base.AddTransitionCount();
			yield return base.StartCoroutine(base.Co_LeaveMain());
			base.SubTransitionCount();
			yield break;
		}

		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			// Out-of-range indices deactivate the row and skip filling it.
			_go.SetActive(0 <= _dataIndex && _dataIndex < this.m_masterMenu.CharaList.Count);
			if (_go.activeSelf)
			{
				CharacterData characterData = this.m_masterMenu.CharaList[_dataIndex];
				PresentCharaSelectItem component = _go.GetComponent<PresentCharaSelectItem>();
				component.CharaId = characterData.id;
				component.CharaName = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFirstName(characterData.id);
				// 靴下 または 菓子折受け取り状況
				int flagSocks = 0;
				// A character missing from XmasCharaInfoDic counts as not received, and any
				// positive flag value counts as received.
				if(this.m_masterMenu.XmasCharaInfoDic.ContainsKey(characterData.id))
				{
					flagSocks = this.m_masterMenu.XmasCharaInfoDic[characterData.id].FlagGetSocks;
				}
				component.FlagSocks = (flagSocks > 0);

				int flagPresent = 0;
				if(this.m_masterMenu.XmasCharaInfoDic.ContainsKey(characterData.id))
				{
					flagPresent = this.m_masterMenu.XmasCharaInfoDic[characterData.id].FlagGetPresent;
				}
				component.FlagPresent = (flagPresent > 0);

				component.UpdateDisplay();
			}
		}
	}
}
