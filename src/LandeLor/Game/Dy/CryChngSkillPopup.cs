/*
 * A popup for choosing which skills a crystal-equipped character registers, out of a list of
 * skills it can use. Rebuild takes in the crystal data, the usable skills and the current
 * registrations. It keeps only registrations whose id appears among the usable skills, sizes the
 * scroll content, and then refreshes the count text, the limit marker and every visible item. The
 * scroll calls OnUpdateItem for each slot it shows, and taps on an item come back through
 * OnClick_SkillSelect, which edits the registered list and refreshes again. OK, cancel and detail
 * taps are passed on through the public Action properties.
 */
namespace LandeLor.Game.Dy
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using LanbeTix;
	using LanbeTix.Gfx;
	using LandeLor.Game.Common;
	using LandeLor.Net;
	using Random = System.Random;
	using UnityEngine;
	using UnityEngine.UI;

	// クリスタスキル変更ポップアップ.
	public class CryChngSkillPopup : UIObject
	{
		// スキルリストのスクロール.
		[SerializeField]
		UnlimitedScroll m_scroll = null;

		// スキル登録数.
		[SerializeField]
		UnityEngine.UI.Text m_uiRegistSkillCount = null;

		// 登録可能枠数限界.
		[SerializeField]
		UnityEngine.RectTransform m_registLimit = null;

		// ボタンパーツ.
		[SerializeField]
		List<CryChngSkillPopupBtnParts> m_btnPartsList = null;

		// スキルアイテムリスト.
		List<CryChngSkillItem> m_skillItemList = null;

		/// <summary>
		/// Supplies retSkillSlotCount, the number of skills that may be registered. It is null
		/// until Rebuild and is cleared again by Co_Restart; while it is null, the list never
		/// counts as full.
		/// </summary>
		public NetClosetGetCharacterCrystals m_charaCrystalData = null;
		/// <summary>
		/// Found in InitializeFromLayout from m_registLimit and enabled only while the registration
		/// limit is reached.
		/// </summary>
		ViewBase m_uiRegistLimit = null;
		bool m_isRefreshing = false;
		/// <summary>
		/// Usable skills shown in the scroll, one row each. Entries in m_registSkillList are the
		/// same instances, taken from this list.
		/// </summary>
		List<SkillData> m_exerciseSkillList = new List<SkillData>();
		List<SkillData> m_registSkillList = new List<SkillData>();
		#region Method
		// Initialize the specified layout and uvMan.
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// アニメ.
			m_animInOutAbs = layout.FindViewByExId("root_1_student_pop_skill") as AbsoluteLayout;

			// 登録可能枠数限界の表示.
			m_uiRegistLimit = layoutRuntime.FindViewBase(m_registLimit);

			return true;
		}

		// 再開.
		public override IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount at the end, so the refresh count is held for the whole
			// scroll setup.
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupScroll());
			// Dropping the crystal data makes registSkillCountText empty and makes the limit
			// checks return false until the next Rebuild.
			m_charaCrystalData = null;
			m_exerciseSkillList.Clear();

			SubRefreshCount();
			yield break;
		}

		// クリア.
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
			yield break;
		}

		// スクロールの位置を設定する.
		private IEnumerator Co_SetupScroll()
		{
			// The scroll is initialized before its parent ScrollRect is moved, so the position set
			// below is the one left after initialization.
			yield return StartCoroutine(m_scroll.Co_Initialize());

			// スクロールビューの調整が入るので先取.
			UnityEngine.UI.ScrollRect scrollRect = LayoutUGUIUtility.GetParentComponent<UnityEngine.UI.ScrollRect>(m_scroll.transform);
			RectTransform rt = scrollRect.transform as RectTransform;

			// 座標指定.
			rt.anchoredPosition = new Vector2(-270.0f, 293.0f);
		}

		// スキル登録リスト.
		public List<SkillData> registSkillList
		{
			get
			{
				return m_registSkillList;
			}
		}

		// スキル登録数.
		public string registSkillCountText
		{
			get
			{
				if (m_charaCrystalData != null && m_registSkillList != null)
				{
					// Argument 0 is the registered count and argument 1 the slot count; for
					// example, 2 registered of 4 slots passes 2 and 4 to the format.
					string format = MessageManager.Instance.GetMessage("common", "num_per_num");
					return String.Format(format, m_registSkillList.Count, m_charaCrystalData.retSkillSlotCount);
				}
				return string.Empty;
			}
		}

		// 登録可能枠数上限に達した.
		public bool isLimitRegistSkill
		{
			get
			{
				if (m_charaCrystalData != null && m_registSkillList != null)
				{
					// Full once the registered count reaches the slot count: 3 slots with 3
					// registered gives true, and 3 slots with 2 gives false.
					return (m_charaCrystalData.retSkillSlotCount <= m_registSkillList.Count);
				}
				return false;
			}
		}

		// リフレッシュ中か.
		public bool isRefreshing
		{
			get
			{
				return m_isRefreshing;
			}
		}

		// リビルド処理.
		public void Rebuild(NetClosetGetCharacterCrystals _charaCrystalData, List<SkillData> _exerciseSkillList, List<SkillData> _registSkillList)
		{
			// Co_Rebuild reaches no yield before it ends, so Unity runs it to completion inside
			// this call, and isRefreshing is true only during it.
			StartCoroutine(Co_Rebuild(_charaCrystalData, _exerciseSkillList, _registSkillList));
		}
		private IEnumerator Co_Rebuild(NetClosetGetCharacterCrystals _charaCrystalData, List<SkillData> _exerciseSkillList, List<SkillData> _registSkillList)
		{
			m_isRefreshing = true;

			m_charaCrystalData = _charaCrystalData;
			m_exerciseSkillList.Clear();
			// Copies the entries, so later changes to the caller's list do not affect the popup.
			m_exerciseSkillList.AddRange(_exerciseSkillList);

			// 登録済みスキルのID一致を保持.
			m_registSkillList.Clear();
			// Keeps the order of _registSkillList but stores the matching instance from the usable
			// list. A registered id that is not among the usable skills is dropped, and each
			// occurrence of a repeated id adds another entry.
			for (int i = 0; i < _registSkillList.Count; ++i)
			{
				for (int j = 0; j < m_exerciseSkillList.Count; ++j)
				{
					if (_registSkillList[i].id == m_exerciseSkillList[j].id)
					{
						m_registSkillList.Add(m_exerciseSkillList[j]);
						break;
					}
				}
			}

			// Content height is one item height per usable skill; for example, items 120 high and
			// 10 skills give 1200, while the width stays the item width.
			m_scroll.ResetPosition();
			Vector2 size = m_scroll.GetItemSize();
			size.y *= m_exerciseSkillList.Count;
			m_scroll.UpdateContentSize(size);

			// Runs after both lists are set, because the count text, limit marker and item states
			// all read them.
			RefreshRegistStatus();

			m_isRefreshing = false;
			yield break;
		}

		// 登録状況のアップデート.
		private void RefreshRegistStatus()
		{
			if (m_uiRegistSkillCount != null)
			{
				m_uiRegistSkillCount.text = registSkillCountText;
			}

			// ロック中のオン、オフ.
			if (m_uiRegistLimit != null)
			{

				m_uiRegistLimit.enabled = isLimitRegistSkill;
			}

			// アイテムのリフレッシュ.
			RefreshItems();
		}

		// アイテムの再調整.
		private void RefreshItems()
		{
			// Computed once for the whole pass. Only active pooled items are updated; inactive
			// ones wait for OnUpdateItem.
			bool isLimitRegisted = IsRegistedFull();

			for (int i = 0; i < m_scroll.GetItemCount(); ++i)
			{
				GameObject item = m_scroll.GetItem(i);
				if (item.activeSelf)
				{
					CryChngSkillItem skillItem = item.GetComponent<CryChngSkillItem>();

					// スキルの選択済み情報.
					bool isSelect = false;
					// An item counts as selected when its skillID equals the id of any registered
					// skill.
					for (int j = 0; j < m_registSkillList.Count; ++j)
					{
						if (m_registSkillList[j].id == skillItem.skillID)
						{
							isSelect = true;
							break;
						}
					}

					skillItem.gameObject.SetActive(true);
					skillItem.charaCryData = m_charaCrystalData;
					skillItem.UpdateDisplay();
					// The button is reset first, so the select or lock state below is applied on
					// top of the reset.
					skillItem.ResetButton();
					if (isSelect)
					{
						skillItem.SetSelect();
					}
					else if (isLimitRegisted)
					{
						skillItem.SetLock();
					}

					// 選択状態なら変更できるように.また選択可能にして選択を操作できるように.
					skillItem.SetSelectEnableTouch(!(isLimitRegisted && !isSelect));
				}
			}
		}

		#endregion

		#region Transition

		// MainUIの登場演出にあわせて表示.
		protected override IEnumerator Co_AppearMain()
		{
			// The transition count is held for the whole animation and released once IsPlaying
			// turns false.
			AddTransitionCount();

			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		// MainUIの消失演出にあわせて待機へ.
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			// MainUIの待機表示へ.
			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		// 出現.
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			// 登場.
			m_animInOutAbs.StartSiblingAnimGoStop("go_in_03", "st_stop_03");
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		// 消失.
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();

			// 消失.
			m_animInOutAbs.StartSiblingAnimGoStop("go_out_03", "st_out_03");
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}
		#endregion

		#region Canvas
		/// <summary>
		/// Same test as isLimitRegistSkill; returns false while no crystal data is set.
		/// </summary>
		private bool IsRegistedFull()
		{
			if (m_charaCrystalData != null)
			{
				return (m_charaCrystalData.retSkillSlotCount <= m_registSkillList.Count);
			}
			return false;
		}

		#endregion

		#region Callback
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// アクティブにして更新.
			go.SetActive(m_exerciseSkillList != null && 0 <= dataIndex && dataIndex < m_exerciseSkillList.Count);
			if (go.activeSelf)
			{
				CryChngSkillItem skillItem = go.GetComponent<CryChngSkillItem>();
				// Unlike RefreshItems, this assigns the skill data, so the pooled object shows the
				// row at dataIndex.
				SkillData skillData = m_exerciseSkillList[dataIndex];

				// 登録可能数限界にいるかのロック状態.
				bool isLimitRegisted = IsRegistedFull();

				// スキルの選択済み情報.
				bool isSelect = false;
				for (int i = 0; i < m_registSkillList.Count; ++i)
				{
					if (m_registSkillList[i].id == skillData.id)
					{
						isSelect = true;
						break;
					}
				}

				skillItem.gameObject.SetActive(true);
				skillItem.charaCryData = m_charaCrystalData;
				skillItem.skillData = skillData;
				skillItem.UpdateDisplay();
				skillItem.ResetButton();
				if (isSelect)
				{
					skillItem.SetSelect();
				}
				else if (isLimitRegisted)
				{
					skillItem.SetLock();
				}

				// 選択状態なら変更できるように.また選択可能にして選択を操作できるように.
				skillItem.SetSelectEnableTouch(!(isLimitRegisted && !isSelect));

				// デリゲートを設定.
				skillItem.onClickSelect = OnClick_SkillSelect;
				// Assigned with = rather than +=, so reusing a pooled item never stacks handlers.
				skillItem.onClickDetail = OnClick_SkillDetail;
			}
		}

		// スキル選択.
		public void OnClick_SkillSelect(int skillID, int skillLevel, bool isSelect)
		{
			// Adds the usable-skill instance with that id; an id that is not among the usable
			// skills adds nothing.
			if (isSelect)
			{
				// 選択中へ登録.
				for(int i = 0; i < m_exerciseSkillList.Count; ++i)
				{
					if (skillID == m_exerciseSkillList[i].id)
					{
						m_registSkillList.Add(m_exerciseSkillList[i]);
						break;
					}
				}
			}
			else
			{
				// 選択中から外す.
				for (int i = 0; i < m_registSkillList.Count; ++i)
				{
					if (skillID == m_registSkillList[i].id)
					{
						// Only the first entry with that id is removed.
						m_registSkillList.Remove(m_registSkillList[i]);
						break;
					}
				}
			}

			// Refreshes every shown row, not just the tapped one, because reaching or leaving the
			// limit changes the lock and touch state of the other rows.
			RefreshRegistStatus();
		}

		public void OnClick_SkillDetail(int _skillID, int _skillLevel)
		{
			if (onClickSkill != null)
			{
				onClickSkill(_skillID, _skillLevel);
			}
		}

		// OKボタン.
		public void OnClick_OK()
		{
			if (onClickOK != null)
			{
				onClickOK();
			}
		}

		// キャンセルボタン.
		public void OnClick_Cancel()
		{
			if (onClickCancel != null)
			{
				onClickCancel();
			}
		}

		// OKボタンイベント.
		public Action onClickOK { get; set; }

		// キャンセルボタンイベント.
		public Action onClickCancel { get; set; }

		// スキルポップアップ要求.
		public Action<int, int> onClickSkill { get; set; }
		#endregion

	}
}
