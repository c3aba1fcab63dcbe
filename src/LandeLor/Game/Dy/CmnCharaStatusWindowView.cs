/*
 * Fills the character status popup and manages its paging. Refresh takes a character's data,
 * optional PvP data and a page index, then fills the header texts, the skill slots for the current
 * skill page, the status plate, the costume page and the wear page, and finally updates the page
 * indicator and the arrow buttons. Pages run in order: parameter at 0, then an optional costume
 * page at 1 when the equipped dress carries a passive skill, then one page per three passive
 * skills. Wear mode collapses all of this to a single page. The button parts call OnClick_Switch,
 * which wraps the page index and redraws. The status plate is a prefab loaded in Co_Restart and
 * freed in Co_Clear, and UV rectangles for level digits, rarity icons and correction labels are
 * cached in InitializeFromLayout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CmnCharaStatusWindowView : UIObject
	{
		/// <summary>
		/// ページの状態
		/// </summary>
		enum PageType
		{
			/// <summary>
			/// These values double as frame numbers for the page switch animation. Parameter and
			/// Costume also equal the m_pageIndex positions of those pages.
			/// </summary>
			Parameter = 0,
			Costume,
			Skill,
			Wear,
		}

		public enum Mode
		{
			Parameter = 0,
			Skill,
		}

        /// <summary>
        /// ステータス補正種類
        /// </summary>
        enum HoseiDesc
        {
            /// <summary>
            /// Index into m_hoseiRect that picks the correction label shown beside changed stats.
            /// </summary>
            Quest = 0,
            PvP,
        }

        /// <summary>
        /// 装備の種類
        /// </summary>
        enum WearType
        {
            /// <summary>
            /// These values double as indices into the four parallel wear lists, Dress at 0 and
            /// Weapon at 1.
            /// </summary>
            Dress = 0,
            Weapon,
        }

		/// <summary>
		/// スキル状態表示数
		/// </summary>
		const int SKILL_COUNT_PER_PAGE = 3;

		/// <summary>
		/// ステータス表示用アタッチパラメータ
		/// </summary>
		[SerializeField]
		UnityEngine.RectTransform m_attachParam = null;

        /// <summary>
        /// 武器種アイコン
        /// </summary>
        [SerializeField]
        WeaponCategoryIcon m_uiWeaponCategory = null;

        /// <summary>
        /// レベル
        /// </summary>
        [SerializeField]
        Text m_uiLevel = null;

        /// <summary>
        /// 名前
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_uiName = null;

        /// <summary>
        /// フィニッシャー名
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_uiFinisherName = null;

        /// <summary>
        /// フィニッシャー説明文
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_uiFinisherDesc = null;

        /// <summary>
        /// ユニークスキル名
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_uiUniqueSkillName = null;

        /// <summary>
        /// ユニークスキル説明文
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_uiUniqueSkillDesc = null;

		/// <summary>
		/// パッシブスキル
		/// </summary>
		[SerializeField]
		List<CmnCharaStatusSkillItem> m_uiSkillList = null;

		/// <summary>
		/// フィニッシャーゲージ
		/// </summary>
		[SerializeField]
		ManualNumberDigit m_uiFinisherValue = null;

		/// <summary>
		/// ページライト
		/// </summary>
		[SerializeField]
		PageLight m_uiPageLight = null;

        /// <summary>
        /// ステータス補正文
        /// </summary>
        [SerializeField]
        LanbeTix.Gfx.RawImageEx m_uiHoseiDesc = null;

    	/// <summary>
		/// アクセサリ名
		/// </summary>
		[SerializeField]
		Text m_uiCostumeName = null;

		/// <summary>
		/// アクセサリ強化
		/// </summary>
		[SerializeField]
		RawImageEx m_uiCostumeLv = null;

		/// <summary>
		/// アクセサリレアリティ表示
		/// </summary>
		[SerializeField]
		RawImageEx m_uiCostumeRare = null;

		/// <summary>
		/// アクセサリアイコン
		/// </summary>
		[SerializeField]
		LoadImageIcon m_uiCostumeIcon = null;

		/// <summary>
		/// アクセサリスキルアイコン
		/// </summary>
		[SerializeField]
		CmnCharaStatusSkillItem m_uiCostumeSkill = null;

		/// <summary>
		/// 装備アイコンリスト
		/// </summary>
		[SerializeField]
		List<LoadImageIcon> m_uiWearCostumeIconList = null;

		/// <summary>
		/// 装備レアリティリスト
		/// </summary>
		[SerializeField]
		List<RawImageEx> m_uiWearCostumeRareList = null;

		/// <summary>
		/// 装備強化リスト
		/// </summary>
		[SerializeField]
		List<RawImageEx> m_uiWearCostumeLvList = null;

		/// <summary>
		/// 装備アイテム名リスト
		/// </summary>
		[SerializeField]
		List<UnityEngine.UI.Text> m_uiWearCostumeNameList = null;

		/// <summary>
		/// ボタンパーツリスト
		/// </summary>
		[SerializeField]
		List<CmnCharaStatusWindowViewBtnParts> m_btnParts = null;

        /// <summary>
        /// ステータス表示用
        /// </summary>
        CmnCharaStatusItem m_uiStatus;

		/// <summary>
		/// Page switch animation, played at the frame chosen by GetPageAnimFrame.
		/// </summary>
		AbsoluteLayout m_animSwitchAbs;
		/// <summary>
		/// Skill tab animation; Refresh always plays it at frame 2.
		/// </summary>
		AbsoluteLayout m_animSwitchSkillAbs;

		/// <summary>
		/// ユニークスキルフラグ
		/// </summary>
        AbsoluteLayout m_animUniqueSkillOn;

        /// <summary>
        /// The character last passed to Refresh. Every derived getter below reads it and returns a
        /// neutral value while it is null.
        /// </summary>
        CharacterData m_charaData;

        /// <summary>
        /// A non-null value means PvP mode, which changes the skill highlights, the status values,
        /// the correction label and the unique skill marker.
        /// </summary>
        PvpCharacterData m_charaDataPvP;

        /// <summary>
        /// ポジションインデックス
        /// </summary>
        int m_pageIndex;

		/// <summary>
		/// コスチュームページが存在するか
		/// </summary>
		bool m_isExistCostumePage;

		/// <summary>
		/// 装備ページが存在するか
		/// </summary>
		bool m_isExistWearPage;

        /// <summary>
        /// ステータス補正説明文
        /// </summary>
        UnityEngine.Rect[] m_hoseiRect = new Rect[LanbeTix.Utility.EnumCount<HoseiDesc>()];

        /// <summary>
        /// 数字UV(UnityRect)
        /// </summary>
        UnityEngine.Rect[] m_costumeLvRect = new Rect[3];

		/// <summary>
		/// レアリティアイコンUV(UnityRect)
		/// </summary>
		UnityEngine.Rect[] m_rareRect = new Rect[5];

        /// <summary>
        /// 装備ページが有効か
        /// </summary>
        public bool wearPageEnabled
        {
            // The value is only stored and takes effect at the next Refresh, where it forces a
            // single page and the Wear animation frame.
            set { m_isExistWearPage = value; }
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public System.Action onClickClose { get; set; }

		/// <summary>
		/// レイアウトから初期化
		/// </summary>
		/// <param name="layout">レイアウトデータ</param>
		/// <param name="uvMan">uvデータ管理マネージャ</param>
		/// <returns>初期化できたかどうか</returns>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// m_animInOutAbs is inherited rather than declared here. Any node whose ex id is
			// missing stays null, and Refresh skips a null animation.
			m_animInOutAbs = layout.FindViewByExId("root_2_chara_prm_pop") as AbsoluteLayout;
			m_animSwitchAbs = layout.FindViewByExId("swtbl_chara_prm_pop_view2") as AbsoluteLayout;
			m_animSwitchSkillAbs = layout.FindViewByExId("swtbl_chara_prm_pop_passive_passive1") as AbsoluteLayout;
            m_animUniqueSkillOn = layout.FindViewByExId("sw_chara_prm_pop_view1_icon_skill_on") as AbsoluteLayout;

            // ステータス補正説明文
            var uv = uvMan.GetUVData("chara_prm_pop_window_prm_hosei_01"); // xet
            m_hoseiRect[(int)HoseiDesc.Quest] = LayoutUGUIUtility.MakeUnityUVRect(uv);

            uv = uvMan.GetUVData("chara_prm_pop_window_prm_hosei_02"); // PvP
            m_hoseiRect[(int)HoseiDesc.PvP] = LayoutUGUIUtility.MakeUnityUVRect(uv);

            // 強化
            for (int i = 0; i < m_costumeLvRect.Length; ++i)
            {
                // Formatting i + 1 with d2 yields names ending 01 to 03, so slot i holds the digit
                // for enhancement level i + 1.
                uv = uvMan.GetUVData(string.Format("item_ver_num_{0:d2}", i + 1));
                m_costumeLvRect[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
            }

			// レアリティ
			for(int i = 0; i < m_rareRect.Length; ++i)
			{
				// In the same way, slot i holds the icon for rarity i + 1, covering rarities 1 to
				// 5.
				uv = uvMan.GetUVData(string.Format("item_icon_rare_{0:d2}", i + 1));
				m_rareRect[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
			}

			return true;
		}

		/// <summary>
		/// リスタート開始処理
		/// </summary>
		/// <returns>リスタート処理中コルーチン</returns>
		public override IEnumerator Co_Restart()
		{
			// The status plate prefab is loaded on every restart, which pairs with its release in
			// Co_Clear.
			AddRefreshCount();
            // ステータスプレートを作成
            yield return StartCoroutine(Co_SetupStatus());
            SubRefreshCount();
		}

		/// <summary>
		/// クリア開始処理
		/// </summary>
		/// <returns>クリア処理中コルーチン</returns>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

            if (m_uiStatus != null)
            {
                // プレハブ削除
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaStatusItem, m_uiStatus.gameObject));
                // Clearing the reference makes Refresh skip the status block until Co_Restart
                // loads a new plate.
                m_uiStatus = null;
            }

			// アイコンの破棄
			if(m_uiCostumeIcon != null) { m_uiCostumeIcon.RemoveImage(); }

			// 装備アイコンの破棄
			if(m_uiWearCostumeIconList != null)
			{
				for(int i = 0; i < m_uiWearCostumeIconList.Count; ++i)
				{
					// Releases the icons that Display_WearCostume loaded with SetItemImage.
					m_uiWearCostumeIconList[i].RemoveImage();
				}
			}

			SubRefreshCount();
		}

        /// <summary>
        /// ステータスプレートを作成する
        /// </summary>
        /// <returns>何かしら</returns>
        IEnumerator Co_SetupStatus()
        {
            // プレハブアタッチ先
            if (m_attachParam != null)
            {
                // プレハブ読み込み
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaStatusItem, (loadObj =>
                {
                    // Runs when the prefab finishes loading, so m_uiStatus is set before the
                    // parenting step below reads its transform.
                    m_uiStatus = loadObj.GetComponent<CmnCharaStatusItem>();
                }), true));

                // プレハブを保護して取得
                var aaAbs = layoutRuntime.FindViewBase(m_attachParam) as AbsoluteLayout;
                // プレハブに親子関係をつける
                DyUtility.SetParent(m_attachParam, aaAbs, m_uiStatus.transform, isCopyScale: false);
            }
        }

        /// <summary>
        /// キャラクターステータスデータ
        /// </summary>
        CharacterStatusData charaStatus
        {
            get
            {
                if (m_charaData != null)
                {
                    return m_charaData.status;
                }

                return null;
            }
        }

        /// <summary>
        /// PvP実装かどうか
        /// </summary>
        bool IsPvP
        {
            get
            {
                // PvP mode depends only on whether PvP data was supplied, not on anything in
                // CharacterData.
                return (m_charaDataPvP != null);
            }
        }

        /// <summary>
        /// キャラクターID
        /// </summary>
        int charaID
        {
            get
            {
                if (m_charaData != null)
                {
                    return m_charaData.id;
                }

                return -1;
            }
        }

        /// <summary>
        /// キャラクターレベル
        /// </summary>
        int charaLv
        {
            get
            {
                if (m_charaData != null)
                {
                    return m_charaData.level;
                }

                return 0;
            }
        }

        /// <summary>
        /// キャラクター名
        /// </summary>
        string charaName
        {
            get
            {
                if (m_charaData != null)
                {
                    // The full name comes from the chara database keyed by charaID, not from the
                    // character data object itself.
                    return SingletonBehaviour<Database>.Instance.chara.GetFullName(charaID);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// キャラクターレベル
        /// </summary>
        string charaLvText
        {
            get
            {
                if (m_charaData != null)
                {
                    // The level_number message serves as a format string, with the level passed as
                    // its first argument.
                    var msgLevel = Singleton<MessageManager>.Instance.GetMessage("common", "level_number");
                    msgLevel = string.Format(msgLevel, charaLv);
                    return msgLevel;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// フィニッシャー名
        /// </summary>
        string finisherName
        {
            get
            {
                if (m_charaData != null)
                {
                    // The finisher is the skill attached to the equipped weapon's level data.
                    return DyUtility.GetSkillName(m_charaData.status.equipWeaponLvData.skillID, IsPvP);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// フィニッシャー説明文
        /// </summary>
        string finisherDesc
        {
            get
            {
                if (m_charaData != null)
                {
                    // The description uses the finisher-specific helper together with the weapon
                    // level's skill level.
                    return DyUtility.GetFinisherEffectDesc(m_charaData.status.equipWeaponLvData.skillID, m_charaData.status.equipWeaponLvData.skillLv, IsPvP);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// フィニッシャーゲージ表示値
        /// </summary>
        int finisherValue
        {
            get
            {
                if (m_charaData != null)
                {
                    return m_charaData.status.finisherValue;
                }
                return 0;
            }
        }

        /// <summary>
        /// ユニーク名
        /// </summary>
        string uniqueSkillName
        {
            get
            {
                // The unique skill needs character level data; without it, both the name and the
                // description stay empty.
                if (m_charaData != null && m_charaData.status.charaLvData != null)
                {
                    return DyUtility.GetSkillName(m_charaData.status.charaLvData.uniqueSkillID, IsPvP);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// ユニーク説明文
        /// </summary>
        string uniqueSkillDesc
        {
            get
            {
                if (m_charaData != null && m_charaData.status.charaLvData != null)
                {
                    return DyUtility.GetSkillDesc
                        (
                            m_charaData.status.charaLvData.uniqueSkillID, 
                            m_charaData.status.charaLvData.uniqueSkillLv, 
                            IsPvP
                        );
                }

                return string.Empty;
            }
        }

		/// <summary>
		/// 武器カテゴリ
		/// </summary>
        WeaponType weaponCategory
		{
			get
			{
                if (m_charaData != null)
				{
					return m_charaData.status.weaponCategory;
				}

                // Revolver is used only as a fallback when no character is set.
                return WeaponType.Revolver;
			}
		}

        /// <summary>
        /// パッシブスキル数
        /// </summary>
        int passiveSkillCount
        {
            get
            {
                if (m_charaData != null)
                {
                    return m_charaData.status.characterSkillList.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// パッシブスキルデータ取得
        /// </summary>
        /// <param name="_index">位置</param>
        /// <returns>スキルデータ</returns>
        SkillData GetPassiveSkill(int _index)
        {
            // An index out of range returns null instead of throwing.
            if (m_charaData != null && 0 <= _index && _index < passiveSkillCount)
            {
                return m_charaData.status.characterSkillList[_index];
            }
            return null;
        }

        /// <summary>
        /// スキルページ数を取得
        /// </summary>
        int passiveSkillPageCount
        {
            get
            {
                var skillCount = passiveSkillCount;
                // Rounds up. For example, 7 skills give (7 + 2) / 3 = 3 pages and 3 skills give 1
                // page.
                var page = (skillCount + SKILL_COUNT_PER_PAGE - 1) / SKILL_COUNT_PER_PAGE;
                // With no passive skills the division gives 0, and the minimum of 1 still keeps
                // one skill page, where the first slot shows the empty-skill message.
                page = Mathf.Max(1, page);
                return page;
            }
        }

        /// <summary>
        /// ステータスの表示か
        /// </summary>
        bool IsParameterPage
        {
            get
            {
                return (m_pageIndex == (int)PageType.Parameter);
            }
        }

		/// <summary>
		/// コスチューム表示か
		/// </summary>
		bool IsCostumePage
		{
			get
			{
				// Position 1 counts as the costume page only when that page exists. Otherwise
				// index 1 is the first skill page.
				return (m_isExistCostumePage && (m_pageIndex == (int)PageType.Costume));
			}
		}

        /// <summary>
        /// スキルの表示か
        /// </summary>
        bool IsSkillPage
        {
            get
            {
                // Any index past the parameter and costume positions is a skill page.
                return (!IsParameterPage && !IsCostumePage);
            }
        }

		/// <summary>
		/// 装備表示か
		/// </summary>
		bool IsWearPage
		{
			get
			{
				return (m_isExistWearPage);
			}
		}

        /// <summary>
        /// ページのアニメーションフレーム取得
        /// </summary>
        /// <returns>フレーム</returns>
        int GetPageAnimFrame()
        {
			int animFrame = (int)PageType.Skill;

			// Wear mode takes precedence over the page index when choosing the animation frame.
			if(IsWearPage)
			{
				animFrame = (int)PageType.Wear;
			}
			else if(IsParameterPage)
			{
				animFrame = (int)PageType.Parameter;
			}
			else if(IsCostumePage)
			{
				animFrame = (int)PageType.Costume;
			}

            return animFrame;
        }

		/// <summary>
		/// スキルページのインデックス
		/// </summary>
		int skillPageIndex
		{
			get
			{
				// コスチュームページが存在しているか
				if(m_isExistCostumePage)
				{
					// コスチュームページが存在している

					// ポジションから、ステータスページとコスチュームページを引いた
					// 値がスキルページのインデックス
					return (m_pageIndex - 2);
				}

				// ポジションから、ステータスページを引いた値がスキルページのインデックス
				return (m_pageIndex - 1);
			}
		}

		/// <summary>
		/// ページ数
		/// </summary>
		int pageCount
		{
			get
			{
				// 装備表示の場合
				if(IsWearPage == true)
				{
					// In wear mode only one page exists, which also hides the arrows and makes
					// PageChange always land on index 0.
					return 1;
				}

				// ステータスを含めたスキル数
				int count = (passiveSkillPageCount + 1);

				// コスチュームページが存在するか
				if(m_isExistCostumePage)
				{
					// コスチュームページ数を足す
					count++;
				}

                return count;
			}
		}

        /// <summary>
        /// 表示を更新
        /// </summary> 
        /// <param name="_charaData">キャラクターデータ</param>
		/// <param name="_charaDataPvP">PvPキャラクターデータかnull</param>
        public void Refresh(CharacterData _charaData, PvpCharacterData _charaDataPvP)
        {
            // Page 0 resets the view to the parameter page; the popup uses this overload when it
            // appears.
            Refresh(_charaData, _charaDataPvP, 0);
        }

		public void Refresh(CharacterData _charaData, PvpCharacterData _charaDataPvP, int _page)
		{

			// キャラクターIDが違う場合は初期化
            if (_page < 0)
            {
                // A negative page keeps the current index unless a different character ID arrives.
                // The comparison reads the previously stored character, so an earlier Refresh must
                // already have set it.
                if (m_charaData.id != _charaData.id)
                {
                    m_pageIndex = 0;
                }
            }
           else
           {
                // A non-negative page is taken as given. OnClick_Switch passes an index already
                // wrapped by PageChange.
                m_pageIndex = _page;
           }
			
			// 表示データ更新
            {
                // キャラクターデータ
                {
                    // The stored data must be updated before any getter below runs, because every
                    // one of them reads these fields.
                    m_charaData = _charaData;
                    m_charaDataPvP = _charaDataPvP;
                    // 装備アクセサリ情報
					// PvPの場合はキャラクターの装備を参照する
                    var dressDatabase = SingletonBehaviour<Database>.Instance.dress;
					var dressDbData = dressDatabase.GetDbData(m_charaData.status.equipDressID);
                    // The costume page exists only when the equipped dress has a passive skill ID
                    // above zero. This flag feeds pageCount, skillPageIndex and IsCostumePage.
                    m_isExistCostumePage = dressDbData.passiveSkill > 0;
                }

                // 武器カテゴリ
                if (m_uiWeaponCategory != null)
                {
                    m_uiWeaponCategory.SetCategory(weaponCategory);
                }

                // レベル
                if (m_uiLevel != null)
                {
                    m_uiLevel.text = charaLvText;
                }

                // 名前
                if (m_uiName != null)
                {
                    m_uiName.text = charaName;
                }

                // フィニッシャー名称
                if (m_uiFinisherName != null)
                {
                    m_uiFinisherName.text = finisherName;
                }

                // フィニッシャー解説
                if (m_uiFinisherDesc != null)
                {
                    m_uiFinisherDesc.text = finisherDesc;
                }

                // ユニークスキル名称
                if (m_uiUniqueSkillName != null)
                {
                    m_uiUniqueSkillName.text = uniqueSkillName;
                }

                // ユニークスキル解説
                if (m_uiUniqueSkillDesc != null)
                {
                    m_uiUniqueSkillDesc.text = uniqueSkillDesc;
                }

                // スキルの表示
                if ((m_uiSkillList != null) && (IsSkillPage == true))
                {
                    // Captured once so that every slot in the loop uses the same skill page.
                    int skillPageIndex = this.skillPageIndex;
                    for (int i = 0; i < m_uiSkillList.Count; ++i)
                    {
                        var item = m_uiSkillList[i];
                        // The highlight is reset first so that a slot reused from another page or
                        // character does not keep an old highlight.
                        item.IsSkillOn = false;
                        item.IsPvP = IsPvP;   // 獲得可能か取得のため渡す

                        // Example: on skill page 1, slots 0 to 2 map to skills 3 to 5. With four
                        // skills, slots 1 and 2 fall into the empty branch.
                        int dataIndex = (skillPageIndex * SKILL_COUNT_PER_PAGE) + i;
                        if (dataIndex < passiveSkillCount)
                        {
                            // 表示用スキルデータ取得
                            var skillData = GetPassiveSkill(dataIndex);
                            item.skillID = skillData.id;
                            item.skillLv = skillData.level;

                            // 獲得しているか取得
                            if (IsPvP == true)
                            {
                                // In PvP a slot lights up when the PvP data reports its skill as
                                // valid; outside PvP it stays off.
                                item.IsSkillOn = m_charaDataPvP.IsValidSkill(skillData.id);
                            }
                        }
                        else
                        {
                            // Only data index 0 shows the empty-skill message, which happens only
                            // when the character has no passive skills. Later empty slots stay
                            // blank.
                            if (dataIndex == 0)
                            {
                                item.IsDisplayEmpty = true;
                            }
                            else
                            {
                                item.IsDisplayEmpty = false;
                            }

                            item.skillID = -1;
                            // ID -1 makes the slot's getters skip the skill lookup entirely.
                            item.skillLv = 0;    // 0なら表示されない
                        }

                        item.UpdateDisplay();
                    }
                }

                // 表示モードによるアニメーションを再生
                if (m_animSwitchAbs != null)
                {
                    // The frame is taken from GetPageAnimFrame and used as both start and stop, so
                    // the animation holds on that page's frame.
                    int animFrame = GetPageAnimFrame();
                    m_animSwitchAbs.StartSiblingAnimGoStop(animFrame, animFrame);
                }

				// スキルページタブの種別からアニメを再生
				if(m_animSwitchSkillAbs != null)
				{
					int animFrame = 2;
					m_animSwitchSkillAbs.StartSiblingAnimGoStop(animFrame, animFrame);
				}
				
                // ステータスの表示
                if (m_uiStatus != null && IsParameterPage == true)
                {
					// ステータスはxet実装の為非表示
                    m_uiStatus.isVisibleName = false;
					// The plate receives the character status, and the values set below feed its
					// comparison of base values against add values.
					m_uiStatus.charaStatus = charaStatus;

					if(IsPvP == false)
					{
						if(charaStatus != null)
						{
							// Outside PvP, only the add values are written here, taken from the
							// character's totals.
							m_uiStatus.addHp = (int)charaStatus.totalHP;
							m_uiStatus.addAttack = (int)charaStatus.totalAttack;
							m_uiStatus.addDefense = (int)charaStatus.totalDefense;
							m_uiStatus.addEvasion = (int)charaStatus.totalEvasion;
							m_uiStatus.addPrecision = (int)charaStatus.totalPrecision;
						}
					}
					else
					{
						if(charaStatus != null)
						{
							// In PvP, the character totals become the base values and the PvP data
							// supplies the adjusted values, so any PvP modifier shows up as a
							// difference.
							m_uiStatus.hp = (int)charaStatus.totalHP;
							m_uiStatus.attack = (int)charaStatus.totalAttack;
							m_uiStatus.defense = (int)charaStatus.totalDefense;
							m_uiStatus.evasion = (int)charaStatus.totalEvasion;
							m_uiStatus.precision = (int)charaStatus.totalPrecision;
						}

						m_uiStatus.addHp = m_charaDataPvP.GetStatusHp();
						m_uiStatus.addAttack = m_charaDataPvP.GetStatusAttack();
						m_uiStatus.addDefense = m_charaDataPvP.GetStatusDefence();
						m_uiStatus.addEvasion = m_charaDataPvP.GetStatusEvasion();
						m_uiStatus.addPrecision = m_charaDataPvP.GetStatusPrecision();
					}

					// ステータスが変化する場合
					if((m_uiStatus.hp != m_uiStatus.addHp) ||
						(m_uiStatus.attack != m_uiStatus.addAttack) ||
						(m_uiStatus.defense != m_uiStatus.addDefense) ||
						(m_uiStatus.evasion != m_uiStatus.addEvasion) ||
						(m_uiStatus.precision != m_uiStatus.addPrecision))
					{
						// A difference in any one of the five stats is enough to show the next
						// values and the correction label.
						m_uiStatus.isVisibleNextValues = true;
                        m_uiHoseiDesc.enabled = true;

                        // ステータスが変わるモードで遷移することはxetかPvPのみなので2パターン
                        if (IsPvP == true)
                        {
                            // The label UV is chosen from the rectangles cached in
                            // InitializeFromLayout.
                            m_uiHoseiDesc.uvRect = m_hoseiRect[(int)HoseiDesc.PvP];
                        }
                        else
                        {
                            m_uiHoseiDesc.uvRect = m_hoseiRect[(int)HoseiDesc.Quest];
                        }
					}
					else
					{
						// When all five stats are equal, both the next-values column and the
						// correction label are hidden.
						m_uiStatus.isVisibleNextValues = false;
                        m_uiHoseiDesc.enabled = false;
					}

                    // Redraws the plate once, after every field above has been set.
                    m_uiStatus.UpdateDisplay();
                }

                // Finisher
                if (m_uiFinisherValue != null)
                {
                    // The number is set directly, without the counting animation.
                    m_uiFinisherValue.SetNumber(finisherValue, enableAnim: false);
                }

                // Page
                if (m_uiPageLight != null)
                {
                    // 最大数と現在位置の設定
                    m_uiPageLight.SetPageMax(pageCount);
                    // The maximum is recomputed on each refresh because the costume page and the
                    // skill count can change with the character.
                    m_uiPageLight.SetPage(m_pageIndex);
                }

                if (m_animUniqueSkillOn != null)
                {
                    if (IsPvP == true)
                    {
                        // In PvP the unique skill marker shows when the PvP data lists the unique
                        // skill as valid; outside PvP it stays hidden.
                        m_animUniqueSkillOn.enabled = m_charaDataPvP.IsValidSkill(m_charaData.status.charaLvData.uniqueSkillID);
                    }
                    else
                    {
                        m_animUniqueSkillOn.enabled = false;
                    }
                }
            }

			// コスチューム表示更新
			if(m_isExistCostumePage && IsCostumePage)
			{
                // 装備アクセサリ情報
				// PvPの場合はキャラクターの装備を参照する
                var dressDatabase = SingletonBehaviour<Database>.Instance.dress;
				// The dress entry is looked up again here rather than reused from the earlier
				// block.
				var dressDbData = dressDatabase.GetDbData(m_charaData.status.equipDressID);

				// コスチュームページ
				if(m_uiCostumeName != null)
				{
					// アクセサリ名称
					m_uiCostumeName.text = DyUtility.GetItemName(dressDbData.costume_id);
				}

				if(m_uiCostumeLv != null)
				{
					// 強化文字
					m_uiCostumeLv.uvRect = m_costumeLvRect[m_charaData.status.equipDressLv - 1];
				}

				// Rarities 1 to 5 map to m_rareRect slots 0 to 4.
				if(m_uiCostumeRare != null)
				{
					// レアリティ表示
					m_uiCostumeRare.uvRect = m_rareRect[dressDbData.rarity - 1];
				}

				// The icon is loaded from the dress's costume item ID and its enhancement level,
				// and Co_Clear releases it again.
				if(m_uiCostumeIcon != null)
				{
					// アクセサリアイコン
					m_uiCostumeIcon.SetItemImage(dressDbData.costume_id, m_charaData.status.equipDressLv);
				}

				if(m_uiCostumeSkill != null)
				{
                    var item = m_uiCostumeSkill;
                    item.IsSkillOn = false;
                    item.IsPvP = IsPvP;   // 獲得可能か取得のため渡す

                    // The costume slot reuses the skill item, with the dress's passive skill as
                    // its skill and the dress enhancement level as its skill level.
                    item.skillID = dressDbData.passiveSkill;
                    item.skillLv = m_charaData.status.equipDressLv;

                    // 獲得しているか取得
                    if (IsPvP == true)
                    {
                        item.IsSkillOn = m_charaDataPvP.IsValidSkill(dressDbData.passiveSkill);
                    }

                    item.UpdateDisplay();


                }
			}

			// 装備表示更新
			if(IsWearPage &&
				m_uiWearCostumeIconList != null &&
				m_uiWearCostumeLvList != null &&
				m_uiWearCostumeRareList != null &&
				m_uiWearCostumeNameList != null)
			{
				// Both wear slots are filled on every refresh in wear mode, so each of the four
				// lists needs at least two entries.
				Display_WearCostume(m_charaData, WearType.Dress);
				Display_WearCostume(m_charaData, WearType.Weapon);
			}

			// ボタンパーツ
			if(m_btnParts != null)
			{
				// The arrows show only when more than one page exists.
				bool isVisible = true;

				// ページが1つしかない場合は矢印を消す
				if(pageCount <= 1)
				{
					isVisible = false;
				}

				for (int i = 0; i < m_btnParts.Count; ++i)
				{
					var item = m_btnParts[i];

					switch(item.partsType)
					{
					case CmnCharaStatusWindowViewBtnParts.PartsType.Left:
						item.SetVisible(isVisible);
						break;

					case CmnCharaStatusWindowViewBtnParts.PartsType.Right:
						item.SetVisible(isVisible);
						break;

					default:
						// Other part types, such as the close button, stay visible whatever the
						// page count.
						item.SetVisible(true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// 装備更新
		/// </summary>
        /// <param name="_charaData">照会するキャラ</param>
		/// <param name="_wearType">装備タイプ</param>
        void Display_WearCostume(CharacterData _charaData, WearType _wearType)
		{
			// The wear type doubles as the index into the four parallel lists.
			int i = (int)_wearType;

			int level = 1;
			int itemID = -1;
			int rarity = 1;

			switch(_wearType)
			{
			// Any unlisted type falls through to the dress branch.
			default:
			case WearType.Dress:
				{
					var dressDatabase = SingletonBehaviour<Database>.Instance.dress;
					// The wear page reads wearDressID and wearDressLv, unlike the costume page,
					// which reads equipDressID and equipDressLv.
					var equipData = dressDatabase.GetDbData(_charaData.status.wearDressID);

					itemID = equipData.costume_id;
					level = _charaData.status.wearDressLv;
					rarity = equipData.rarity;
				}
				break;

			case WearType.Weapon:
				{
					var weaponDatabase = SingletonBehaviour<Database>.Instance.weapon;
					var equipData = weaponDatabase.GetDbData(_charaData.status.equipWeaponID);

					// A weapon uses its own ID as the item ID, while a dress uses the costume ID
					// from the dress table.
					itemID = _charaData.status.equipWeaponID;
					level = _charaData.status.equipWeaponLv;
					rarity = equipData.rarity;
				}
				break;
			}

			// 装備アイコン
			m_uiWearCostumeIconList[i].SetItemImage(itemID, level);

			// 装備強化
			m_uiWearCostumeLvList[i].uvRect = m_costumeLvRect[level - 1];

			// 装備レアリティ表示
			m_uiWearCostumeRareList[i].uvRect = m_rareRect[rarity - 1];

			// 装備名
			m_uiWearCostumeNameList[i].text = DyUtility.GetItemName(itemID);
		}

        /// <summary>
        /// ページのオフセット
        /// </summary>
        /// <param name="_offset">オフセット</param>
        void PageChange(int _offset)
        {
            // The index wraps around. With 5 pages, index 0 minus 1 becomes 4, and index 4 plus 1
            // becomes 0.
            int maxIndex = pageCount - 1;
            m_pageIndex += _offset;

            if (m_pageIndex < 0)
            {
                m_pageIndex = maxIndex;
            }
            else if (m_pageIndex > maxIndex)
            {
                m_pageIndex = 0;
            }
        }

        /// <summary>
        /// 移動ボタンを押した際の処理
        /// </summary>
        public void OnClick_Switch(int offset)
        {
            PageChange(offset);
            // The wrapped index is passed as an explicit page, so Refresh takes it directly
            // instead of running the character ID check.
            Refresh(m_charaData, m_charaDataPvP, m_pageIndex);
        }

        /// <summary>
        /// 閉じるボタンを押した際の処理
        /// </summary>
        public void OnClick_Close()
        {
            // Does nothing until the owning popup wires the callback, which happens after its
            // setup finishes.
            if (onClickClose != null)
            {
                onClickClose();
            }
        }
	}
}
