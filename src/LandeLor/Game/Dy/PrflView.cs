/*
 * Shows a character's profile panel: a portrait image plus a scrolling list whose rows depend on
 * the selected tab. Rebuild stores the character and crystal data and loads the portrait.
 * SwitchTab builds the list's item map from that data, hides old rows and updates the tab buttons.
 * OnUpdateItem fills each row object by its type id and index from the same stored data, so
 * Rebuild must run before a tab is shown. SwitchShowMode plays the show or hide animation on the
 * image root found during layout setup, and button presses reach the owner's delegates through the
 * OnClick_ methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/** ライブラリ マインページキャラクター情報 */
	public class PrflView : UIObject
	{
		#region variables

		/** ライブラリ 画面モード */
		public enum ShowMode
		{
			Profile,	// プロフィール
			Character,	// キャラクタ
		};

		/** ライブラリ タブ種別 */
		public enum TabType
		{
			Profile, // プロフィール
			Status, // ステータス
		};

		/** リスト項目種別 */
		private enum ListItemType
		{
			/// <summary>
			/// These numbers are the item ids handed to the scroll's item map, and they come back
			/// as id in OnUpdateItem. That method tests ranges: 0 to 1 are Profile tab rows and 2
			/// to 8 are Status tab rows, so each tab's values must stay contiguous.
			/// </summary>
			ProfileS   = 0,
			ProfileL   = 1,
			CharaParam = 2,
			Skill      = 3,
			CharaSkillTitle = 4,
			CharaSkill = 5,
			CharaSkillLock = 6,
			Equipment  = 7,
			Money      = 8,
		};
		#endregion

		#region UI variables

		// キャラ画像UI表示
		[SerializeField]
		private LoadImageIcon m_uiCharaImage;

		// スクロールビューオブジェクト
		[SerializeField]
		private UnuniformUnlimitedScroll m_scroll = null;

		// プロフィールボタンの下地表示
		[SerializeField]
		private List<PrflViewBtnParts> m_btnList = null;
		#endregion

		#region system variables

		/** キャラクターボタンを押したときのデリゲート */
		public System.Action onClickCharacter {get; set;}

		/** パーツを閉じるボタンを押したときのデリゲート */
		public System.Action onClickClose {get; set;}

		/** タブ切り替えボタンを押したときのデリゲート */
		public System.Action<TabType> onClickTab {get; set;}

		/** スキル詳細ボタンを押したときのデリゲート */
		public System.Action<int, int> onClickSkillDetail {get; set;}

		/// キャラクタデータ
		CharacterData	m_charaData;
		/// <summary>
		/// Its retSkillSlotUnlockNextLv is compared with the character level to decide whether the
		/// locked skill slot row is listed and shown.
		/// </summary>
		NetClosetGetCharacterCrystals	m_cryData;		///< オーブ所持API

		// 現在表示しているタブ
		TabType	m_currentTabType = TabType.Profile;
		// 現在のレイアウト表示画面
		ShowMode	m_currentShowMode = ShowMode.Profile;

		[SerializeField, Range(0, 20)]
		private float m_transitionItemInterval = 0.1f;
		#endregion

		/// レイアウトデータセット
		public override bool InitializeFromLayout(
			LanbeTix.Gfx.Layout layout,
			LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// This node is the target of the show and hide animations in Co_SwitchShowMode.
			m_animInOutAbs = layout.FindViewByExId("root_1_profile_image") as LanbeTix.Gfx.AbsoluteLayout;
			return true;
		}

		/** 初期化処理 */
		public override IEnumerator Co_Restart()
		{
			// The refresh counter is raised around the scroll setup, so the object counts as
			// refreshing until that coroutine completes.
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}

		/** クリア処理 */
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		/** リスト再構築 */
		public void Rebuild(CharacterData charaData, NetClosetGetCharacterCrystals cryData)
		{
			StartCoroutine(Co_Rebuild(charaData, cryData));
		}

		/** 表示モード 取得 */
		public ShowMode currentShowMode
		{
			get { return m_currentShowMode; }
		}

		/** タブの切り替え */
		public void SwitchTab(TabType showMode)
		{
			StartCoroutine(Co_SwitchTab(showMode));
		}

		/** タブ切り替えシーケンス */
		public IEnumerator Co_SwitchTab(TabType showMode)
		{
			// The flag stays set for the whole switch, including the frame waited before the
			// content size is updated.
			isRefreshing_ = true;

			m_currentTabType = showMode;

			// タブの切り替えに伴い、非表示にしたいアイテムがあるため
			// この段階で非表示にしておく。
			int i;
			// Every existing row is deactivated first so rows of the previous tab do not stay
			// visible; OnUpdateItem reactivates the ones that belong to the new tab.
			for (i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if (go != null)
				{
					go.SetActive(false);
				}
			}

			List<int> itemPlaceList = new List<int>();

			// プロフィールタブの場合
			if(showMode == TabType.Profile)
			{
				// The Profile tab map holds four short profile rows followed by one long
				// personality row.
				for(i = 0; i < 4; i ++)
				{
					itemPlaceList.Add((int)ListItemType.ProfileS);
				}
				itemPlaceList.Add((int)ListItemType.ProfileL);
			}
			// ステータスタブの場合
			else if (showMode == TabType.Status)
			{
				itemPlaceList.Add((int)ListItemType.CharaParam);
				itemPlaceList.Add((int)ListItemType.Skill);
				itemPlaceList.Add((int)ListItemType.CharaSkillTitle);
				// This first CharaSkill entry is the unique skill, and one more is added per
				// character skill; with three character skills the map holds four CharaSkill
				// entries.
				itemPlaceList.Add((int)ListItemType.CharaSkill);
				for(i = 0; i < m_charaData.status.characterSkillList.Count; i ++)
				{
					itemPlaceList.Add((int)ListItemType.CharaSkill);
				}
				// The lock row is added only while the next unlock level differs from the current
				// level, the same test OnUpdateItem applies.
				if (m_cryData.retSkillSlotUnlockNextLv != m_charaData.level)
				{
					itemPlaceList.Add((int)ListItemType.CharaSkillLock);
				}
				itemPlaceList.Add((int)ListItemType.Equipment);
				itemPlaceList.Add((int)ListItemType.Money);
			}

			m_scroll.SetItemMap(itemPlaceList);

			// リスト再構築
			yield return null;
			// The content size is recalculated only after a frame has passed since the new item
			// map was set.
			m_scroll.UpdateContentSize();

			// The selected tab button is held in its decided look and made untouchable so it
			// cannot be pressed again. The other tab button returns to off-idle and accepts
			// touches, and buttons of other part types are left alone.
			for(i = 0; i < m_btnList.Count; i ++)
			{
				if(m_btnList[i].partsType == PrflViewBtnParts.PartsType.ProfileTab)
				{
					if (m_currentTabType == TabType.Profile)
					{
						m_btnList[i].ForceDecideIdle();
						m_btnList[i].SetEnableTouch(false);
					}
					else
					{
						m_btnList[i].ForceOffIdle();
						m_btnList[i].SetEnableTouch(true);
					}

				}
				else if(m_btnList[i].partsType == PrflViewBtnParts.PartsType.StatusTab)
				{
					if (m_currentTabType == TabType.Status)
					{
						m_btnList[i].ForceDecideIdle();
						m_btnList[i].SetEnableTouch(false);
					}
					else
					{
						m_btnList[i].ForceOffIdle();
						m_btnList[i].SetEnableTouch(true);
					}
				}
			}

			isRefreshing_ = false;
		}

		/**  キャラ背景、もしくはキャラ立ち絵モードに切り替え */
		public void SwitchShowMode(ShowMode showMode)
		{
			StartCoroutine(Co_SwitchShowMode(showMode));
		}

		/** 画面モードに沿ったインアウトシーケンス */
		public IEnumerator Co_SwitchShowMode(PrflView.ShowMode showMode)
		{
			// 絵柄、画面モードを切り替え
			m_currentShowMode = showMode;

			// The mode field changes before the animation starts: Profile mode plays the show
			// labels and Character mode the hide labels on the image root.
			if (m_currentShowMode == ShowMode.Profile)
			{
				m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			}
			else if (m_currentShowMode == ShowMode.Character)
			{
				m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);
			}

			// アニメーション終了を待つ
			while(m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			yield break;
		}

		/** リスト項目更新 */
		public void OnUpdateItem(int id, int indexOfAll, int index, GameObject go)
		{
			// プロフィールタブ
			if ((ListItemType.ProfileS <= (ListItemType)id && (ListItemType)id <= ListItemType.ProfileL))
			{
				// Rows of the inactive tab are turned off; within the active tab each case further
				// limits which index values are shown.
				go.SetActive(m_currentTabType == TabType.Profile);
				if (go.activeSelf)
				{
					switch ((ListItemType)id)
					{
					case ListItemType.ProfileS:	// プロフィールリスト項目
						{
							// index picks the profile field; it is cast directly to ProfileType,
							// so the nth short row shows field n.
							go.SetActive((0 <= index && index < 5));
							if (go.activeSelf)
							{
								PrflProfileItem profileItem = go.GetComponent<PrflProfileItem>();
								profileItem.profileType = (PrflConst.ProfileType)index;
								profileItem.charaData = m_charaData;
								profileItem.UpdateDisp();
							}
						}
						break;
					case ListItemType.ProfileL:		// パーソナリティリスト項目
						{
							// Only the first long row is used, and it always shows the personality
							// field.
							go.SetActive(index == 0);
							if (go.activeSelf)
							{
								PrflProfileItem profileItem = go.GetComponent<PrflProfileItem>();
								profileItem.profileType = PrflConst.ProfileType.Personality;
								profileItem.charaData = m_charaData;
								profileItem.UpdateDisp();
							}
						}
						break;
					}
				}
			}
			// ステータスタブ
			else if ((ListItemType.CharaParam <= (ListItemType)id && (ListItemType)id <= ListItemType.Money))
			{
				go.SetActive(m_currentTabType == TabType.Status);
				if (go.activeSelf)
				{
					switch((ListItemType)id)
					{
					case ListItemType.CharaParam:	// キャラパラメータ
						{
							go.SetActive(0 == index);
							if (go.activeSelf)
							{
								PrflParameterItem parameterItem = go.GetComponent<PrflParameterItem>();
								parameterItem.statusData = m_charaData.status;
								parameterItem.UpdateDisplay();
							}
						}
						break;
					case ListItemType.Skill:		// スキル
						{
							go.SetActive(0 <= index && index < 2);
							if (go.activeSelf)
							{
								PrflSkillItem skillItem = go.GetComponent<PrflSkillItem>();
								skillItem.charaData = m_charaData;
								skillItem.onClickDetail = OnClick_SkillDetail;
								skillItem.UpdateDisplay();
							}
						}
						break;
					case ListItemType.CharaSkillTitle:		// キャラスキル タイトル
						{
							go.SetActive(0 == index);
							if (go.activeSelf)
							{
								PrflCharacterSkillTitleItem charaSkillItem = go.GetComponent<PrflCharacterSkillTitleItem>();
								charaSkillItem.charaData = m_charaData;
								charaSkillItem.charaCryData = m_cryData;
								charaSkillItem.UpdateDisplay();
							}
						}
						break;
					case ListItemType.CharaSkill:		// キャラスキル
						{
							// 0番はユニークスキルなので+1
							go.SetActive(0 <= index && index < m_charaData.status.characterSkillList.Count + 1);
							if (go.activeSelf)
							{
								PrflCharacterSkillItem charaSkillItem = go.GetComponent<PrflCharacterSkillItem>();
								if (index == 0)
								{
									charaSkillItem.isUnique = true;
									charaSkillItem.skillData = m_charaData.status.uniqueSkill;
								}
								else
								{
									index-=1;
									charaSkillItem.isUnique = false;
									charaSkillItem.skillData = m_charaData.status.characterSkillList[index];
								}
								charaSkillItem.onClickDetail = OnClick_SkillDetail;
								charaSkillItem.UpdateDisp();
							}
						}
						break;
					case ListItemType.CharaSkillLock:		// キャラスキル 未習得ボタン
						{
							// This row is shown only for the first index and only while the next
							// unlock level differs from the character level, matching the entry
							// added in Co_SwitchTab.
							go.SetActive(index == 0 && m_cryData.retSkillSlotUnlockNextLv != m_charaData.level);
							if (go.activeSelf)
							{
								PrflCharacterSkillLockItem charaSkillItem = go.GetComponent<PrflCharacterSkillLockItem>();
								charaSkillItem.charaCryData = m_cryData;
								charaSkillItem.UpdateDisplay();
							}
						}
						break;
					case ListItemType.Equipment:	// 装備
						{
							// Up to four equipment rows, indexes 0 to 3, are shown.
							go.SetActive(0 <= index && index < 4);
							if (go.activeSelf)
							{
								PrflEquipmentItem equipItem = go.GetComponent<PrflEquipmentItem>();
								equipItem.statusData = m_charaData.status;
								equipItem.UpdateDisplay();
							}
						}
						break;
					case ListItemType.Money:		// お金
						{
							go.SetActive(0 == index);
							if (go.activeSelf)
							{
								PrflMoneyItem moneyItem = go.GetComponent<PrflMoneyItem>();
								moneyItem.charaData = m_charaData;
								moneyItem.UpdateDisplay();
							}
						}
						break;
					}
				}

			}
		}

		#region event Callback OnClick

		/** キャラクターボタン押下時の処理 */
		public void OnClick_Character()
		{
			// Each handler forwards to its delegate only when one is assigned, so with no delegate
			// set the press does nothing.
			if (onClickCharacter != null)
			{
				onClickCharacter();
			}
		}

		/** 閉じるボタン押下時の処理 */
		public void OnClick_Close()
		{
			if (onClickClose != null)
			{
				onClickClose();
			}
		}

		/** プロフィールタブ押下時の処理 */
		public void OnClick_ProfileTab()
		{
			if (onClickTab != null)
			{
				onClickTab(TabType.Profile);
			}
		}

		/** ステータスタブ押下時の処理 */
		public void OnClick_StatusTab()
		{
			if (onClickTab != null)
			{
				onClickTab(TabType.Status);
			}
		}

		/** スキル詳細ボタン押下時の処理 */
		public void OnClick_SkillDetail(int id, int lv)
		{
			if(onClickSkillDetail != null)
			{
				onClickSkillDetail(id, lv);
			}
		}

		#endregion

		/** キャラ状態の再構築 */
		IEnumerator Co_Rebuild(
			CharacterData charaData,
			NetClosetGetCharacterCrystals cryData
		)
		{
			// This stores the data that SwitchTab and OnUpdateItem read later; the list rows
			// themselves are not rebuilt here.
			isRefreshing_ = true;

			m_charaData = charaData;
			m_cryData = cryData;

			// The mode field is reset to Profile without playing any animation.
			m_currentShowMode = ShowMode.Profile;

			// キャラクター画像を更新する
			m_uiCharaImage.SetImage(LandeLor.Game.Common.TextureLoader.TextureType.Profile, m_charaData.id);

			isRefreshing_ = false;
			yield break;
		}
	}
}
