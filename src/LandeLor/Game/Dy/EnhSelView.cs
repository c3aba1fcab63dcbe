/*
 * Drives the enhancement selection screen, which shows a paged grid of material equipment items
 * and a scrolling closet list whose contents depend on useType. Co_Restart builds the fixed
 * equipment slots and hides every dynamic element. Callers then set useType, the character lists
 * and the StudentData.EquipChangeRuntime, and call Rebuild to fill the closet and guides, with
 * RefreshEquipList and SelectCloset showing the current page and selection. Most item and button
 * clicks are forwarded to the public onClick actions; only the parameter switch is handled here.
 * Co_Clear releases the slot prefabs, so Co_Restart must run again before RefreshEquipList.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using LandeLor.Game.Common;
	using LandeLor.Net;
	using LanbeTix;
	using LanbeTix.Gfx;

	public class EnhSelView : UIObject
	{
		enum ClosetGuideType
		{
			None = 0,
			Character,
			Weapon,
		}
		/// <summary>
		/// Values double as the item ids given to the closet scroll: Character entries map to
		/// applyedCharaDataList, while Category entries are the all-costume entry or the weapon
		/// categories.
		/// </summary>
		enum ListItemType
		{
			Character = 0,
			Category = 1,
		}

		//. 強化キャラが選択されているかを示すタイプ.
		public enum UseType
		{
			Costume = 0,	//. 衣装強化キャラが選択されている.
			Weapon,			//. 武器強化キャラが選択されている.
		}

		// 素材装備アイテムのView配置用座標リスト.
		[SerializeField]
		List<RectTransform> m_attachEquipList;

		// 所持装備お着替え用品Unlimitedスクロールビュー.
		[SerializeField]
		UnuniformUnlimitedScroll m_closetScroll;

		// 素材装備アイテムのフィルター・ソートボタン.
		[SerializeField]
		FilterSortButton m_equipFilterSortBtn;

		// パラメータ切り替えボタン.
		[SerializeField]
		ParameterSwitchButton m_closetParamSwitchBtn;

		// クローゼットフィルターソートボタン.
		[SerializeField]
		FilterSortButton m_closetFilterSortBtn;

		// ページ番号テキスト.
		[SerializeField]
		Text m_pageCount;

		// 「お着替え」の文字列TextView
		[SerializeField]
		Text m_closetTitle;

		// 衣装/武器 All表示時のヘルプ.
		[SerializeField]
		RawImageEx m_closetGuide;

		// 素材装備アイテムのヘルプ.
		[SerializeField]
		RawImageEx m_equipGuide;

		// 下部ボタン.
		[SerializeField]
		List<EnhSelViewBtnParts> m_buttonPartsList;

		// 「所持装備」アイテムのListのModelView.
		List<CmnListEquipItem> m_equipItemList = null;

		// クローゼット.
		List<CharacterData> m_charaDataList = new List<CharacterData>();
		/// <summary>
		/// Characters shown as closet entries in Costume mode; RefreshCloset adds one Character id
		/// per element and OnUpdateClosetItem looks them up by item index.
		/// </summary>
		List<CharacterData> m_applyedCharaDataList = new List<CharacterData>();
		List<NetOwnEquipData> m_updateClosetItemDataList = new List<NetOwnEquipData>();

		// ヘルプ用UVScroller.
		private Rect[] m_closetGuideUVs = null;
		private Rect[] m_equipGuideUVs = null;

		// プレイヤー装備着脱データベース
		StudentData.EquipChangeRuntime m_ecr = null;

		// 所持者のが見えていいのか
		bool m_isVisibleOwner = false;

		/// <summary>
		/// Set in Co_Rebuild before RefreshCloset reads it; while it is 0 the weapon closet has no
		/// entries.
		/// </summary>
		int m_weaponCategoryCount = 0;

		/// <summary>
		/// Finds the animation root and precomputes one guide UV rect per UseType for both help
		/// images, so Co_Rebuild only has to pick one by index.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_equipment_select_equipment_select") as AbsoluteLayout;

			//. ヘルプの初期化
			StringBuilder uiTemp = new StringBuilder("chara_sel_guide{0}".Length + 8);
			m_closetGuideUVs = new Rect[Utility.EnumCount<UseType>()];
			for(int i = 0; i < m_closetGuideUVs.Length; ++i)
			{
				uiTemp.Clear();
				// Index 0 uses no suffix and later indices use i + 1, giving chara_sel_guide for
				// Costume and chara_sel_guide2 for Weapon.
				uiTemp.AppendFormat("chara_sel_guide{0}", (i == 0) ? string.Empty : (i + 1).ToString());
				TexUVData texUV = uvMan.GetUVData(uiTemp.ToString());
				if(texUV != null)
				{
					m_closetGuideUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUV);
				}
				else
				{
					// A missing UV entry is stored as a zero rect, and initialization still
					// returns true.
					m_closetGuideUVs[i] = new Rect(0, 0, 0, 0);
				}
			}

			StringBuilder udbTemp = new StringBuilder("eq_sel_guide_txt{0}".Length + 8);
			m_equipGuideUVs = new Rect[Utility.EnumCount<UseType>()];
			for(int i = 0; i < m_equipGuideUVs.Length; ++i)
			{
				udbTemp.Clear();
				// Unlike the closet guide, every index gets a suffix: eq_sel_guide_txt1 for
				// Costume and eq_sel_guide_txt2 for Weapon.
				udbTemp.AppendFormat("eq_sel_guide_txt{0}", i + 1);
				TexUVData texUV = uvMan.GetUVData(udbTemp.ToString());
				if(texUV != null)
				{
					m_equipGuideUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUV);
				}
				else
				{
					m_equipGuideUVs[i] = new Rect(0, 0, 0, 0);
				}
			}

			return true;
		}

		//. リスタート.
		public override IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount at the end, so the refresh count is raised only while
			// setup runs.
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupScroll());
			yield return StartCoroutine(Co_CommonButton());
			// Must finish before the hiding loop below, because it creates m_equipItemList.
			yield return StartCoroutine(Co_SetupEquipItems());

			m_closetTitle.text = string.Empty;
			m_pageCount.text = string.Empty;

			//. 装備アイテムは一旦非表示.
			for(int i = 0; i < m_equipItemList.Count; ++i)
			{
				CmnListEquipItem item = m_equipItemList[i];
				item.gameObject.SetActive(false);
			}

			// These stay hidden until RefreshEquipList shows the equipment arrows and Co_Rebuild
			// shows the closet controls and guides.
			UpdatePageArrow(false, false);
			UpdateClosetPageArrow(false, false);
			m_closetParamSwitchBtn.SetVisible(false);
			m_closetFilterSortBtn.SetVisible(false);
			m_closetGuide.enabled = false;
			m_equipGuide.enabled = false;

			SubRefreshCount();
		}

		//. クリア.
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_closetScroll.Co_Clear());

			// Each slot prefab is freed in turn, then the list is dropped, so equipListItemCount
			// reports 0 until Co_Restart rebuilds it.
			if(m_equipItemList != null)
			{
				for(int i = 0; i < m_equipItemList.Count; ++i)
				{
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnListEquipItem, m_equipItemList[i].gameObject));
				}
				m_equipItemList.Clear();
				m_equipItemList = null;
			}

			SubRefreshCount();
		}

		//. クローゼットスクロールの初期化.
		private IEnumerator Co_SetupScroll()
		{
			yield return StartCoroutine(m_closetScroll.Co_Initialize());
		}

		//. 共通ボタンの設定.
		private IEnumerator Co_CommonButton()
		{
			// Both filter/sort handlers receive a key and an order but notify their listeners with
			// no arguments.
			m_equipFilterSortBtn.onClick = OnClick_EquipFilterSort;
			m_closetFilterSortBtn.onClick = OnClick_ClosetFilterSort;
			// The switch offers these display modes, and its click goes to
			// OnClick_ClosetParamSwitch, which redraws the closet character items directly.
			m_closetParamSwitchBtn.SetupParameterList(new DyConst.ParamDispMode[]
			{
				DyConst.ParamDispMode.Start,
				DyConst.ParamDispMode.HP,
				DyConst.ParamDispMode.Attack,
				DyConst.ParamDispMode.Defense,
				DyConst.ParamDispMode.Evasion,
				DyConst.ParamDispMode.Precision,
			});
			m_closetParamSwitchBtn.onClick = OnClick_ClosetParamSwitch;
			yield break;
		}

		//. 素材装備アイテムの生成と配置.
		private IEnumerator Co_SetupEquipItems()
		{
			m_equipItemList = new List<CmnListEquipItem>();
			// One equipment item is loaded per attach point, so the slot count equals
			// m_attachEquipList.Count.
			for(int i = 0; i < m_attachEquipList.Count; ++i)
			{
				CmnListEquipItem item = null;
				// Waiting on the load coroutine lets the callback assign item before it is added
				// and parented.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnListEquipItem, (GameObject loadObj) =>
				{
					item = loadObj.GetComponent<CmnListEquipItem>();
				}, true));
				m_equipItemList.Add(item);

				RectTransform attachRT = m_attachEquipList[i];
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				// The new item is parented under the layout view found for its attach point.
				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);
			}
		}

		/// <summary>
		/// Raised with the dataID of a clicked equipment item.
		/// </summary>
		public System.Action<long> onClickEquip { get; set; }

		/// <summary>
		/// Raised with the id reported by a clicked closet category or character item.
		/// </summary>
		public System.Action<int> onClickCloset { get; set; }

		//. 前ページめくりを押された.
		public System.Action onClickPrev { get; set; }

		//. 次ページめくりを押された.
		public System.Action onClickNext { get; set; }

		//. 奥義の詳細ボタン押下時のイベント.
		public System.Action<int, int> onClickDetailFinisher { get; set; }

		//. 修行の詳細ボタン押下時のイベント.
		public System.Action<int, int> onClickDetailTraining { get; set; }

		//. 装備リストフィルター・ソートボタン押下時のイベント.
		public System.Action onClickEquipFilterSort { get; set; }

		//. クローゼットフィルター・ソートボタン押下時のイベント.
		public System.Action onClickClosetCharaFilterSort { get; set; }

		//. 素材装備アイテムの表示枠数.
		public int equipListItemCount
		{
			get
			{
				// Returns 0 before Co_Restart or after Co_Clear.
				if(m_equipItemList != null)
				{
					return m_equipItemList.Count;
				}
				return 0;
			}
		}

		//. ガイダンスの切り替え.
		public UseType useType { get; private set; }

		//. キャラクターリスト.
		public List<CharacterData> charaData { get { return m_charaDataList; } }

		//. 路線を変更した時のキャラクターリスト.
		public List<CharacterData> applyedCharaDataList { get { return m_applyedCharaDataList; } }

		// 使用目的の変更.
		public void SetUseType(UseType _useType)
		{
			useType = _useType;
		}

		// 所持者の表示の有無.
		public void SetVisibleOwner(bool _isVisible)
		{
			m_isVisibleOwner = _isVisible;
		}
		
		// クローゼットに表示するキャラクター情報リストを設定.
		public void SetCharacterDataList(List<CharacterData> _dataList)
		{
			// Copies the elements, so later changes to the caller's list do not reach this view; a
			// null list makes AddRange throw.
			charaData.Clear();
			charaData.AddRange(_dataList);
		}

		// クローゼットに表示するキャラクター情報リストを設定.
		public void SetApplyedCharacterDataList(List<CharacterData> _dataList)
		{
			// Copied the same way; in Costume mode the closet shows this list, not charaData.
			applyedCharaDataList.Clear();
			applyedCharaDataList.AddRange(_dataList);
		}

		// 装備・武器品リストのフィルター条件・並び順の設定.
		public void SetEquipFilterSortKey(DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			// Only the sort key and order reach the button.
			m_equipFilterSortBtn.SetupKey(_sortKey, _sortOrder);
		}

		// キャラクター品リストのフィルター・並び順の設定.
		public void SetClosetFilterSortKey(DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			m_closetFilterSortBtn.SetupKey(_sortKey, _sortOrder);
		}

		//. プレイヤー装備着脱データベースを設定.
		public void SetEquipDatabaseRuntime(StudentData.EquipChangeRuntime _ecr)
		{
			// RefreshEquipList, SelectCloset and OnUpdateClosetItem read page, selection and
			// weapon type from m_ecr, so it must be set before they run.
			m_ecr = _ecr;
		}

		//. 控え衣装リスト情報を作成.
		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		private IEnumerator Co_Rebuild()
		{
			// The flag is set and cleared in one synchronous pass, since the coroutine never
			// yields before it ends.
			isRefreshing_ = true;
			// Must be set before RefreshCloset, whose weapon branch adds one Category entry per
			// weapon type.
			m_weaponCategoryCount = Utility.EnumCount<WeaponType>();
			RefreshCloset();
			// The parameter switch and closet filter only act on character lists, so they are
			// shown only in Costume mode.
			m_closetParamSwitchBtn.SetVisible(useType == UseType.Costume);
			m_closetFilterSortBtn.SetVisible(useType == UseType.Costume);
			m_closetGuide.enabled = true;
			// Guides are chosen by useType, matching the index order built in
			// InitializeFromLayout.
			m_closetGuide.uvRect = m_closetGuideUVs[(int)useType];
			m_equipGuide.enabled = true;
			m_equipGuide.uvRect = m_equipGuideUVs[(int)useType];
			isRefreshing_ = false;
			yield break;
		}

		//. 素材装備一覧表示.
		public void RefreshEquipList()
		{
			// dataList stays null without m_ecr, which hides every slot.
			List<NetOwnEquipData> dataList = null;
			if(m_ecr != null)
			{
				dataList = new List<NetOwnEquipData>();
				// Fills dataList with the entries of the current page.
				m_ecr.GetDataListByPage(m_ecr.page, dataList, 0);
			}

			// 装備アイテムリストの数表示を合わせる.
			for(int i = 0; i < m_equipItemList.Count; ++i)
			{
				CmnListEquipItem item = m_equipItemList[i];
				// Slots beyond the page's entries are hidden; for example, 6 slots and 4 entries
				// leave slots 4 and 5 inactive.
				if(dataList != null && i < dataList.Count)
				{
					NetOwnEquipData data = dataList[i];
					item.gameObject.SetActive(true);
					item.useType = CmnListEquipItem.UseType.VersionUp;
					item.isVisibleOwnerIcon = m_isVisibleOwner;
					item.characterData = null;
					item.equipData = data;
					item.onClickEquip = OnClick_Equip;
					item.UpdateDisp();

					//. Idle.
					item.SetIdleButton();

					//. 最大Lv到達したら下部を暗くする.
					item.SetEnableTouch(!(item.versionUpState == NetOwnEquipData.VersionUpState.MaxLv));
				}
				else
				{
					item.gameObject.SetActive(false);
				}
			}

			//. リストの左右矢印ページ送り処理.
			bool prevEnable = true;
			bool nextEnable = true;

			//. 矢印ボタンの無効/有効処理.
			prevEnable = nextEnable = 1 < m_ecr.maxPage;
			UpdatePageArrow(prevEnable, nextEnable);

			string strFormat = MessageManager.Instance.GetMessage("common", "num_per_num");
			// The page count is clamped to at least 1, so page 1 with maxPage 0 passes 1 and 1 to
			// the message format.
			strFormat = string.Format(strFormat, m_ecr.page, Mathf.Max(1, m_ecr.maxPage));
			m_pageCount.text = strFormat;
		}

		//. キャラおきかえ一覧表示.
		public void RefreshCloset()
		{
			// ページタブとアイテム数を出すためにListに入れる.
			List<int> ids = new List<int>();
			// Each id is a ListItemType cast to int; for example, Costume with 3 applied
			// characters gives [1, 0, 0, 0], and Weapon with 4 categories gives [1, 1, 1, 1].
			if(useType == UseType.Costume)
			{
				// キャラ/衣装全部を示すリスト.
				ids.Add((int)ListItemType.Category);

				// キャラリスト.
				for(int i = 0; i < applyedCharaDataList.Count; ++i)
				{
					ids.Add((int)ListItemType.Character);
				}
			}
			else if(useType == UseType.Weapon)
			{
				// 武器種別リスト.
				for(int i = 0; i < m_weaponCategoryCount; ++i)
				{
					ids.Add((int)ListItemType.Category);
				}
			}

			// ページ分けの情報を設定する.
			m_closetScroll.SetItemMap(ids);
			// Content size is recalculated after the item map changes.
			m_closetScroll.UpdateContentSize();
		}

		//. クローゼット選択.
		public void SelectCloset()
		{
			// 衣装を着る/武器を使うキャラクター情報.
			if(useType == UseType.Costume)
			{
				// 全キャラか個人か.
				for(int i = 0; i < m_closetScroll.GetItemCount((int)ListItemType.Category); ++i)
				{
					GameObject go = m_closetScroll.GetItem((int)ListItemType.Category, i);
					if(go != null && go.activeSelf)
					{
						CmnCategoryListItem item = go.GetComponent<CmnCategoryListItem>();
						CmnCategoryListItem.CategoryType catType = EnhSelConst.GetCategoryTypeFromWeaponType(m_ecr.weaponType);
						// Only active items are updated; the all-costume entry is selected and
						// made untouchable when no character is chosen, that is when
						// closetCharacterID is -1.
						bool isSelect = m_ecr.closetCharacterID == -1;
						item.SetSelect(isSelect);
						item.SetEnableTouch(!isSelect);
					}
				}

				// 衣装を着せる.
				for(int i = 0; i < m_closetScroll.GetItemCount((int)ListItemType.Character); ++i)
				{
					GameObject go = m_closetScroll.GetItem((int)ListItemType.Character, i);
					if(go != null && go.activeSelf)
					{
						CmnCharaListItem item = go.GetComponent<CmnCharaListItem>();
						item.selectType = CmnCharaItem.SelectType.None;
						// The character whose id matches closetCharacterID is marked selected, and
						// all active character items stay touchable.
						if(item.charaID == m_ecr.closetCharacterID)
						{
							item.selectType = CmnCharaItem.SelectType.Select;
						}
						item.UpdateDisplay();
						item.SetEnableTouch(true);
					}
				}

				// タイトル.
				string title = string.Empty;
				// -1 means all characters, and an eventID above 0 picks the event variant of that
				// title; otherwise CLOSET_TITLE is filled with the chosen character's full name.
				if(m_ecr.closetCharacterID == -1)
				{
					if(0 < m_ecr.eventID)
					{
						title = MessageManager.Instance.GetMessage("day", "enhance_all_costume_event");
					}
					else
					{
						title = MessageManager.Instance.GetMessage("day", "enhance_all_costume");
					}
				}
				else
				{
					title = MessageManager.Instance.GetMessage("day", "CLOSET_TITLE");
					title = string.Format(title, Database.Instance.chara.GetFullName(m_ecr.closetCharacterID));
				}
				m_closetTitle.text = title;
			}
			else if(useType == UseType.Weapon)
			{
				// Maps the current weapon type to the category that should appear selected.
				CmnCategoryListItem.CategoryType catType = EnhSelConst.GetCategoryTypeFromWeaponType(m_ecr.weaponType);

				// 武器の種類.
				for(int i = 0; i < m_closetScroll.GetItemCount((int)ListItemType.Category); ++i)
				{
					GameObject go = m_closetScroll.GetItem((int)ListItemType.Category, i);
					if(go != null && go.activeSelf)
					{
						CmnCategoryListItem item = go.GetComponent<CmnCategoryListItem>();
						// Only the AllCostume category becomes untouchable once selected; every
						// other weapon category stays touchable even when selected.
						bool isSelect = item.catType == catType;
						item.SetSelect(isSelect);
						if(item.catType == CmnCategoryListItem.CategoryType.AllCostume)
						{
							// 全表示は選択されたら押せなくする.
							item.SetEnableTouch(!isSelect);
						}
						else
						{
							item.SetEnableTouch(true);
						}
					}
				}

				// The key uses the category value padded to two digits; for example, catType 3
				// gives weapon_category_03.
				m_closetTitle.text = MessageManager.Instance.GetMessage("item", string.Format("weapon_category_{0:D2}", (int)catType));
			}
		}

		// クローゼット用キャラカテゴリボタンの更新処理.
		public void OnUpdateClosetItem(int id, int indexOfAll, int index, GameObject go)
		{
			// id is the ListItemType that RefreshCloset stored for this entry, and index selects
			// the data within that type.
			ListItemType type = (ListItemType)id;
			if(useType == UseType.Costume)
			{
				// 選択肢が2個以上の場合へのアクセスを行わない.
				if(type == ListItemType.Category)
				{
					//. すべてのキャラかどうか(indexで判定すると1個以上になる要因になるので0しか反応しないように).
					go.SetActive(index == 0);
					if(go.activeSelf)
					{
						CmnCategoryListItem item = go.GetComponent<CmnCategoryListItem>();
						item.catType = CmnCategoryListItem.CategoryType.AllCostume;
						item.UpdateDisplay(); 
						bool isSelect = m_ecr.closetCharacterID == -1;
						item.SetSelect(isSelect);
						item.SetEnableTouch(!isSelect);
						item.onClick = OnClick_Closet;
					}
				}
				else if(type == ListItemType.Character)
				{
					// Entries outside applyedCharaDataList are deactivated, which keeps the index
					// lookup below in range.
					go.SetActive(applyedCharaDataList != null && 0 <= index && index < applyedCharaDataList.Count);
					if(go.activeSelf)
					{
						CmnCharaListItem charaItem = go.GetComponent<CmnCharaListItem>();
						CharacterData appliedChara = applyedCharaDataList[index];
						charaItem.selectType = CmnCharaItem.SelectType.None;
						if(appliedChara.id == m_ecr.closetCharacterID)
						{
							charaItem.selectType = CmnCharaItem.SelectType.Select;
						}
						charaItem.characterData = appliedChara;
						charaItem.UpdateDisplay();
						// The selected character cannot be tapped again.
						charaItem.SetEnableTouch(!(charaItem.selectType == CmnCharaItem.SelectType.Select));
						charaItem.onClickCharacter = OnClick_Closet;
					}
				}
			}
			else if(useType == UseType.Weapon)
			{
				// Entries past m_weaponCategoryCount are hidden.
				go.SetActive(0 <= index && index < m_weaponCategoryCount);
				if(go.activeSelf)
				{
					CmnCategoryListItem item = go.GetComponent<CmnCategoryListItem>();
					// The scroll index is cast straight to a category, so entry i shows category
					// value i.
					item.catType = (CmnCategoryListItem.CategoryType)index;
					item.UpdateDisplay();
					CmnCategoryListItem.CategoryType catType = EnhSelConst.GetCategoryTypeFromWeaponType(m_ecr.weaponType);
					bool isSelect = item.catType == catType;
					item.SetSelect(isSelect);
					// The selected weapon category is untouchable.
					item.SetEnableTouch(!isSelect);
					item.onClick = OnClick_Closet;
				}
			}
		}

		//. クローゼットリストのキャラ情報表示を切り替え.
		public void RefreshClosetListDispParam(DyConst.ParamDispMode mode)
		{
			// Only active character items are redrawn with the new mode; Category items are
			// skipped.
			for(int i = 0; i < m_closetScroll.GetItemCount((int)ListItemType.Character); ++i)
			{
				GameObject go = m_closetScroll.GetItem((int)ListItemType.Character, i);
				if(go != null && go.activeSelf)
				{
					CmnCharaListItem item = go.GetComponent<CmnCharaListItem>();
					item.showMode = mode;
					item.UpdateDisplay();
				}
			}
		}

		//. 控え装備のページめくりを有効/無効切り替え.
		void UpdatePageArrow(bool _enablePrev, bool _enableNext)
		{
			// Only the equipment arrow parts are changed; other parts keep their visibility.
			for(int i = 0; i < m_buttonPartsList.Count; ++i)
			{
				EnhSelViewBtnParts partsBtn = m_buttonPartsList[i];
				if(partsBtn.partsType == EnhSelViewBtnParts.PartsType.EquipLeftArrow)
				{
					partsBtn.SetVisible(_enablePrev);
				}
				else if(partsBtn.partsType == EnhSelViewBtnParts.PartsType.EquipRightArrow)
				{
					partsBtn.SetVisible(_enableNext);
				}
			}
		}

		//. 控えのページめくりを有効/無効切り替え.
		void UpdateClosetPageArrow(bool _enablePrev, bool _enableNext)
		{
			// Same as UpdatePageArrow, but for the closet arrow parts.
			for(int i = 0; i < m_buttonPartsList.Count; ++i)
			{
				EnhSelViewBtnParts partsBtn = m_buttonPartsList[i];
				if(partsBtn.partsType == EnhSelViewBtnParts.PartsType.ClosetLeftArrow)
				{
					partsBtn.SetVisible(_enablePrev);
				}
				else if(partsBtn.partsType == EnhSelViewBtnParts.PartsType.ClosetRightArrow)
				{
					partsBtn.SetVisible(_enableNext);
				}
			}
		}

		//. 前ページリストめくり押下時のイベント呼び出し.
		public void OnClick_PrevPage()
		{
			if(onClickPrev != null)
			{
				onClickPrev();
			}
		}

		//. 次ページリストめくり押下時のイベント呼び出し.
		public void OnClick_NextPage()
		{
			if(onClickNext != null)
			{
				onClickNext();
			}
		}

		//. 武器衣装、プレイヤー/キャラリストページめくり押下時はListで自動で行うのでOnClickのハンドラーは無し.
		public void OnClick_PrevClosetPage()
		{
		}
		public void OnClick_NextClosetPage()
		{
		}

		// 装備リストサムネイル押下時イベント.
		public void OnClick_Equip(CmnListEquipItem _item)
		{
			// Forwards the item's dataID rather than the item itself.
			if(onClickEquip != null)
			{
				onClickEquip(_item.dataID);
			}
		}

		// キャラ設定リストサムネイル押下時イベント.
		public void OnClick_Closet(int _id)
		{
			if(onClickCloset != null)
			{
				onClickCloset(_id);
			}
		}

		//. 奥義詳細ボタン押下時イベント.
		public void OnClick_DetailFinisher(int _skillID, int _skillLv)
		{
			if(onClickDetailFinisher != null)
			{
				onClickDetailFinisher(_skillID, _skillLv);
			}
		}

		//. 修行詳細ボタン押下時イベント.
		public void OnClick_DetailTraining(int _trainingID, int _trainingLv)
		{
			if(onClickDetailTraining != null)
			{
				onClickDetailTraining(_trainingID, _trainingLv);
			}
		}

		//. パラメータ切り替えボタン押下時イベント.
		public void OnClick_ClosetParamSwitch(DyConst.ParamDispMode _mode)
		{
			//. リストの表示を更新.
			RefreshClosetListDispParam(_mode);
		}

		//. 素材装備リスト並び替えボタン押下時イベント.
		public void OnClick_EquipFilterSort(DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			if(onClickEquipFilterSort != null)
			{
				onClickEquipFilterSort();
			}
		}

		//. クローゼットリスト並び替えボタン押下時イベント.
		public void OnClick_ClosetFilterSort(DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			//. 衣装強化の時だけ並び替えを動かす.
			if(useType == UseType.Costume && onClickClosetCharaFilterSort != null)
			{
				// The sort key and order from the button are not passed on.
				onClickClosetCharaFilterSort();
			}
		}

	}
}
