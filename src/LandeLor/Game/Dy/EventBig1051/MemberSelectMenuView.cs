/*
 * Holds the member list state for the selection screen and drives the scroll that shows it as
 * MemberSelectMenuItem rows. Callers fill it with SetCharacterData and SetSelectMember; Rebuild
 * then sizes the scroll content and resets to Patrol mode. Patrol selection lives in m_selectList
 * and Cure selection in m_cureList. The Select and Unselect methods edit one of these lists and
 * redraw only the matching rows that are active. OnUpdateItem fills one row GameObject from a data
 * index, taking isSelect from whichever list matches the current mode.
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
	public class MemberSelectMenuView : BaseMenuView
	{
		public enum Mode
		{
			Patrol,
			Cure
		}

		[SerializeField]
		private UnlimitedScroll m_scroll;

		[SerializeField]
		private RawImageEx m_uiMessage;

		[SerializeField]
		private BaseMenuBtnParts m_btnGoSearch;

		[SerializeField]
		private BaseMenuBtnParts m_btnCureMulti;

		[SerializeField]
		private BaseMenuBtnParts m_btnCancelCureMulti;

		private MemberSelectMenuView.Mode m_currentMode;

		/// <summary>
		/// Indexed by (int)Mode, so Patrol uses the first name and Cure the second; entries must
		/// stay in enum order.
		/// </summary>
		private static List<string> MESSAGE_UV_NAME = new List<string>
		{
			"member_list_msg",
			"member_list_msg_kaihuku"
		};

		/// <summary>
		/// One rect per MESSAGE_UV_NAME entry; a name with no UV data gets a zero-sized Rect
		/// instead of failing.
		/// </summary>
		private Rect[] m_messageUVs;

		// キャラ一覧リスト
		private List<CharacterData> m_charaDataList = new List<CharacterData>();

		// 選択リスト
		private List<int> m_selectList = new List<int>();

		// 回復リスト
		private List<int> m_cureList = new List<int>();

		public MemberSelectMenuView.Mode currentMode
		{
			get
			{
				return this.m_currentMode;
			}
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			base.m_animInOutAbs = (layout.FindViewByExId("root_1_member_list_list") as AbsoluteLayout);
			this.m_messageUVs = new Rect[MemberSelectMenuView.MESSAGE_UV_NAME.Count];
			for (int i = 0; i < this.m_messageUVs.Length; i++)
			{
				TexUVData uVData = uvMan.GetUVData(MemberSelectMenuView.MESSAGE_UV_NAME[i]);
				if (uVData != null)
				{
					this.m_messageUVs[i] = uVData.MakeUnityUVRect();
				}
				else
				{
					this.m_messageUVs[i] = new Rect(0f, 0f, 0f, 0f);
				}
			}
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			base.AddRefreshCount();
			// Scroll initialization runs between AddRefreshCount and SubRefreshCount, so the
			// counter stays raised until the scroll finishes.
			yield return base.StartCoroutine(this.m_scroll.Co_Initialize());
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
		/// Copies the entries into the view's own list, so later changes to the caller's list are
		/// not seen; null just empties it. The new data is used on the next Rebuild or row update.
		/// </summary>
		public void SetCharacterData(List<CharacterData> _dataLiat)
		{
			this.m_charaDataList.Clear();
			if (_dataLiat != null)
			{
				this.m_charaDataList.AddRange(_dataLiat);
			}
		}

		/// <summary>
		/// Replaces the Patrol selection with a copy of the given ids; null clears it.
		/// </summary>
		public void SetSelectMember(List<int> _dataList)
		{
			this.m_selectList.Clear();
			if (_dataList != null)
			{
				this.m_selectList.AddRange(_dataList);
			}
		}

		public void Rebuild()
		{
			base.StartCoroutine(this.Co_Rebuild());
		}

		/// <summary>
		/// Always returns to Patrol mode and sets the message and buttons as SwitchMode does, but
		/// leaves m_cureList as it is. Content height is item height times the character count, so
		/// items 120 high with 10 characters give 1200.
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
			this.isRefreshing_ = true;
			this.m_currentMode = MemberSelectMenuView.Mode.Patrol;
			if (this.m_uiMessage != null && this.m_messageUVs != null)
			{
				this.m_uiMessage.uvRect = this.m_messageUVs[(int)this.m_currentMode];
			}
			if (this.m_btnCancelCureMulti != null)
			{
				this.m_btnCancelCureMulti.SetVisible(this.m_currentMode == MemberSelectMenuView.Mode.Cure);
			}
			this.SetValidCureMulti(this.m_currentMode == MemberSelectMenuView.Mode.Patrol);
			Vector2 itemSize = this.m_scroll.GetItemSize();
			itemSize.y *= (float)this.m_charaDataList.Count;
			this.m_scroll.UpdateContentSize(itemSize);
			this.isRefreshing_ = false;
			yield break;
		}

		public void Refresh()
		{
			this.m_scroll.ForceCallUpdate();
		}

		/// <summary>
		/// Clears the cure list on every call, even when switching to the current mode. The cancel
		/// button shows only in Cure mode and the multi-cure button is usable only in Patrol; the
		/// scroll is then forced to update.
		/// </summary>
		public void SwitchMode(MemberSelectMenuView.Mode _mode)
		{
			this.m_currentMode = _mode;
			this.m_cureList.Clear();
			if (this.m_uiMessage != null && this.m_messageUVs != null)
			{
				this.m_uiMessage.uvRect = this.m_messageUVs[(int)this.m_currentMode];
			}
			if (this.m_btnCancelCureMulti != null)
			{
				this.m_btnCancelCureMulti.SetVisible(this.m_currentMode == MemberSelectMenuView.Mode.Cure);
			}
			this.SetValidCureMulti(this.m_currentMode == MemberSelectMenuView.Mode.Patrol);
			this.m_scroll.ForceCallUpdate();
		}

		public int selectMemberCount
		{
			get
			{
				return this.m_selectList.Count;
			}
		}

		/// <summary>
		/// Returns -1 for an index outside the selection list.
		/// </summary>
		public int GetSelectMember(int _index)
		{
			if (0 <= _index && _index < this.m_selectList.Count)
			{
				return this.m_selectList[_index];
			}
			return -1;
		}

		/// <summary>
		/// Returns the list itself rather than a copy, so callers that change it alter the view's
		/// cure selection.
		/// </summary>
		public List<int> cureMemberList
		{
			get
			{
				return this.m_cureList;
			}
		}

		public bool IsExistSelectMember(int _charaId)
		{
			return this.m_selectList.Contains(_charaId);
		}

		/// <summary>
		/// Adds the id at most once, then redraws active rows showing that character. Inactive rows
		/// are skipped; their selection comes from the list when OnUpdateItem fills them.
		/// </summary>
		public void SelectMember(int _id)
		{
			if (!this.m_selectList.Contains(_id))
			{
				this.m_selectList.Add(_id);
			}
			for (int i = 0; i < this.m_scroll.GetItemCount(); i++)
			{
				GameObject item = this.m_scroll.GetItem(i);
				if (item != null && item.activeSelf)
				{
					MemberSelectMenuItem component = item.GetComponent<MemberSelectMenuItem>();
					if (component.characterID == _id)
					{
						component.isSelect = true;
						component.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// Removes the id if present and clears isSelect on matching active rows.
		/// </summary>
		public void UnselectMember(int _id)
		{
			if (this.m_selectList.Contains(_id))
			{
				this.m_selectList.Remove(_id);
			}
			for (int i = 0; i < this.m_scroll.GetItemCount(); i++)
			{
				GameObject item = this.m_scroll.GetItem(i);
				if (item != null && item.activeSelf)
				{
					MemberSelectMenuItem component = item.GetComponent<MemberSelectMenuItem>();
					if (component.characterID == _id)
					{
						component.isSelect = false;
						component.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// Cure-mode counterpart of SelectMember: it writes to m_cureList but sets the same
		/// isSelect flag on the rows.
		/// </summary>
		public void SelectCureMember(int _id)
		{
			if (!this.m_cureList.Contains(_id))
			{
				this.m_cureList.Add(_id);
			}
			for (int i = 0; i < this.m_scroll.GetItemCount(); i++)
			{
				GameObject item = this.m_scroll.GetItem(i);
				if (item != null && item.activeSelf)
				{
					MemberSelectMenuItem component = item.GetComponent<MemberSelectMenuItem>();
					if (component.characterID == _id)
					{
						component.isSelect = true;
						component.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// Cure-mode counterpart of UnselectMember, working on m_cureList.
		/// </summary>
		public void UnselectCureMember(int _id)
		{
			if (this.m_cureList.Contains(_id))
			{
				this.m_cureList.Remove(_id);
			}
			for (int i = 0; i < this.m_scroll.GetItemCount(); i++)
			{
				GameObject item = this.m_scroll.GetItem(i);
				if (item != null && item.activeSelf)
				{
					MemberSelectMenuItem component = item.GetComponent<MemberSelectMenuItem>();
					if (component.characterID == _id)
					{
						component.isSelect = false;
						component.UpdateDisplay();
					}
				}
			}
		}

		// 出発ボタンの反映
		public void SetValidGoSearch(bool _isValid)
		{
			// A valid state clears the button's idle state and an invalid one marks it impossible
			// to touch; touch input is then enabled or disabled to match.
			if (this.m_btnGoSearch != null)
			{
				if (_isValid)
				{
					this.m_btnGoSearch.ForceOffIdle();
				}
				else
				{
					this.m_btnGoSearch.SetImpossibleTouch();
				}
				this.m_btnGoSearch.SetEnableTouch(_isValid);
			}
		}

		/// <summary>
		/// Same sequence as SetValidGoSearch, applied to the multi-cure button.
		/// </summary>
		public void SetValidCureMulti(bool _isValid)
		{
			if (this.m_btnCureMulti != null)
			{
				if (_isValid)
				{
					this.m_btnCureMulti.ForceOffIdle();
				}
				else
				{
					this.m_btnCureMulti.SetImpossibleTouch();
				}
				this.m_btnCureMulti.SetEnableTouch(_isValid);
			}
		}

		/// <summary>
		/// Rows whose data index falls outside the character list are deactivated and left
		/// unfilled. Active rows get isSelect from the current mode's list, plus the lottery rate,
		/// the data, the mode and a back-reference to this view, and are then redrawn.
		/// </summary>
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			_go.SetActive(0 <= _dataIndex && _dataIndex < this.m_charaDataList.Count);
			if (_go.activeSelf)
			{
				CharacterData characterData = this.m_charaDataList[_dataIndex];
				MemberSelectMenuItem component = _go.GetComponent<MemberSelectMenuItem>();
				bool flag = false;
				switch (this.currentMode)
				{
				case MemberSelectMenuView.Mode.Patrol:
					flag = this.m_selectList.Contains(characterData.id);
					break;
				case MemberSelectMenuView.Mode.Cure:
					flag = this.m_cureList.Contains(characterData.id);
					break;
				}
				component.isSelect = flag;
				component.LotteryRate = characterData.status.GetEquipTotalEffectPure(1051, EquipEffectType.LotteryRateUp);
				component.charaData = characterData;
				component.mode = this.currentMode;
				component.MasterView = this;
				component.UpdateDisplay();
			}
		}
	}
}
