/*
 * Shows a character's skill slots in a scrolling list, together with a registered-over-maximum
 * count label. Callers pass in the character data, the crystal response and the registered skills,
 * then call UpdateDisplay. UpdateDisplay builds an item map of one row per slot plus an optional
 * lock row, and the scroll calls OnUpdateItem to fill each row. SetRegistSkills also remembers the
 * first newly set or changed skill so that UpdateDisplay can highlight it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// キャラクターのステータス情報
	/// </summary>
	public class CryChngCharacterParamView : UIObject
	{
		[SerializeField]
		private UnuniformUnlimitedScroll m_scroll;
		[SerializeField]
		private Text m_uiRegistSkillCount;
		ViewBase m_viewListArrow;
		CharacterData m_charaData = null;
		NetClosetGetCharacterCrystals m_charaCrystalData = null;
		List<SkillData> m_registSkillIDList = new List<SkillData>();
		Dictionary<int, long> m_registCrystalDic = new Dictionary<int, long>();
		/// <summary>
		/// Id of the first skill that SetRegistSkills found new or changed, or -1 when there is
		/// none.
		/// </summary>
		int m_newSkillID = -1;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_viewListArrow = layout.FindViewByExId("sw_chara_skill_lo_yaji");
			return true;
		}

		protected override IEnumerator Co_Setup(GameObject src)
		{
			// The scroll is initialized before UpdateDisplay because UpdateDisplay reads items
			// from it.
			yield return StartCoroutine(m_scroll.Co_Initialize());
			UpdateDisplay();
		}


		/// <summary>
		/// セットされているスキルの数
		/// </summary>
		public int registSkillCount
		{
			get
			{
				if (m_registSkillIDList != null)
				{
					return m_registSkillIDList.Count;
				}
				return 0;
			}
		}
		/// <summary>
		/// セットできるスキルの最大数
		/// </summary>
		public int registSkillMaxCount
		{
			get
			{
				if (m_charaCrystalData != null)
				{
					// This stays 0 until SetCharacterNetData has been called.
					return m_charaCrystalData.retSkillSlotCount;
				}
				return 0;
			}
		}

		enum ListItemType
		{
			Skill,
			Lock,
		}

		/// <summary>
		/// キャラクター情報をセット
		/// </summary>
		public void SetCharacterData(CharacterData _data)
		{
			m_charaData = _data;
		}
		/// <summary>
		/// キャラクター情報をセット
		/// </summary>
		public void SetCharacterNetData(NetClosetGetCharacterCrystals _data)
		{
			m_charaCrystalData = _data;
		}

		/// <summary>
		/// セットしたスキルを保存する
		/// </summary>
		public void SetRegistSkills(List<SkillData> _list)
		{
			// The comparison runs against the old list before it is replaced below. Example: with
			// old {id 5 lv 1} and new {5 lv 1},{7 lv 1}, index 0 resets to -1 on the matching
			// level, and index 1 finds no id 7, so the loop stops with 7. A level change on id 5
			// would instead keep 5.
			m_newSkillID = -1;
			// 新しくセットされたスキルがあるかどうか調べる
			if (_list != null)
			{
				for (int i = 0; i < _list.Count; i++)
				{
					SkillData newSkillData = _list[i];

					m_newSkillID = newSkillData.id;
					for (int j = 0; j < m_registSkillIDList.Count; j++)
					{
						SkillData oldSkillData = m_registSkillIDList[j];

						if (newSkillData.id == oldSkillData.id)
						{
							if (newSkillData.level == oldSkillData.level)
							{
								// スキルは変わっていなかった
								m_newSkillID = -1;
							}
							break;
						}
					}

					// Only a positive id ends the search, so ids of 0 or below are never reported
					// as new.
					if (0 < m_newSkillID)
					{
						break;
					}
				}
			}
			m_registSkillIDList.Clear();
			if (_list != null)
			{
				m_registSkillIDList.AddRange(_list);
			}
		}
		/// <summary>
		/// セットしたクリスタルを保存する
		/// </summary>
		public void SetRegistCrystals(Dictionary<int, long> _list)
		{
			m_registCrystalDic.Clear();
			if (_list != null)
			{
				foreach (KeyValuePair<int, long> data in _list)
				{
					m_registCrystalDic.Add(data.Key, data.Value);
				}
			}

		}

		public void UpdateDisplay()
		{
			if (m_uiRegistSkillCount != null)
			{
				string format = MessageManager.Instance.GetMessage("common", "num_per_num");
				format = string.Format(format, registSkillCount, registSkillMaxCount);
				m_uiRegistSkillCount.text = format;
			}

			if (m_scroll != null && m_registSkillIDList != null && m_charaCrystalData != null)
			{
				List<int> itemMap = new List<int>();

				float contentSize = 0.0f;

				// Content height adds, per row, the height of the item at index 0 of that row's
				// type. For example, 3 slots of 100 plus a lock row of 120 give 420.
				for (int i = 0; i < m_charaCrystalData.retSkillSlotCount; i++)
				{
					itemMap.Add((int)ListItemType.Skill);
					GameObject go = m_scroll.GetItem((int)ListItemType.Skill, 0);
					CryChngSkillItem item = go.GetComponent<CryChngSkillItem>();
					contentSize += item.size.y;
				}

				// The lock row appears whenever the next unlock level differs from the character's
				// level.
				if (m_charaCrystalData.retSkillSlotUnlockNextLv != m_charaData.level)
				{
					// 解放レベルに達していないので、ロックを表示する
					itemMap.Add((int)ListItemType.Lock);
					GameObject go = m_scroll.GetItem((int)ListItemType.Lock, 0);
					CryChngSkillItem item = go.GetComponent<CryChngSkillItem>();
					contentSize += item.size.y;
				}

				m_scroll.SetItemMap(itemMap);
				m_scroll.UpdateContentSize();
				RectTransform rt = m_scroll.scrollRect.transform as RectTransform;
				// The list arrow shows only when the content is taller than the scroll rect.
				m_viewListArrow.enabled = rt.sizeDelta.y < contentSize;

				if (0 < m_newSkillID)
				{
					// 新しくセットされたスキルを光らせて見せる
					for (int i = 0; i < m_scroll.GetItemCount((int)ListItemType.Skill); i++)
					{
						GameObject go = m_scroll.GetItem((int)ListItemType.Skill, i);
						CryChngSkillItem item = go.GetComponent<CryChngSkillItem>();
						if (item.skillID == m_newSkillID)
						{
							item.Display(true);
							break;
						}
					}
				}
			}
		}
		public void OnUpdateItem(int _id, int _indexOfAll, int _index, GameObject _go)
		{
			ListItemType type = (ListItemType)_id;
			if (type == ListItemType.Skill)
			{
				// Slot rows outside 0 to slot count minus 1 are hidden. A slot past the end of the
				// registered list gets null skill data, so with 3 slots and 2 skills the third
				// slot shows empty.
				_go.SetActive((m_charaCrystalData != null) && (0 <= _index && _index < m_charaCrystalData.retSkillSlotCount));
				if (_go.activeSelf)
				{
					CryChngSkillItem skillItem = _go.GetComponent<CryChngSkillItem>();
					skillItem.skillData = null;
					if (_index < m_registSkillIDList.Count)
					{
						skillItem.skillData = m_registSkillIDList[_index];
					}
					skillItem.UpdateDisplay();
				}
			}
			else if (type == ListItemType.Lock)
			{
				bool isLock = false;
				if (m_charaCrystalData != null)
				{
					isLock = m_charaCrystalData.retSkillSlotUnlockNextLv != m_charaData.level;
				}
				// Only the first lock item is shown, and only while the same lock condition used
				// in UpdateDisplay holds.
				_go.SetActive(_index == 0 && isLock == true);
				if (_go.activeSelf)
				{
					CryChngSkillItem skillItem = _go.GetComponent<CryChngSkillItem>();
					skillItem.charaCryData = m_charaCrystalData;
					skillItem.UpdateDisplay();
				}
			}
		}

	}
}
