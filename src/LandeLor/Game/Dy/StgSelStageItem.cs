/*
 * Displays one row of the stage list: its name, number, campaign badges and a background chosen by
 * quest type and difficulty. Stage data, world and difficulty are assigned through public
 * properties. UpdateDisplay combines them with the quest type and event ID read from the shared
 * SchoolDatabase sortie data. Taps come from child StgSelStageItemBtnParts and are forwarded
 * through the OnClickStage and OnClickRank callbacks with this row's stage index.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>ステージアイテム</summary>
	public class StgSelStageItem : UIObject
	{
		/// <summary>背景の種類</summary>
		private enum BGType
		{
			/// <summary>
			/// The enum value is used as an index into uvNames in InitializeFromLayout, so both
			/// must stay in the same order.
			/// </summary>
			Easy,
			Normal,
			Hard,
			Event,
		}

		/// <summary>難易度</summary>
		private DyConst.DifficultyType m_diffType = DyConst.DifficultyType.Normal;

		/// <summary>キャンペーンリスト</summary>
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<QstCampaign> m_campaignList;

		/// <summary>ステージ名</summary>
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_uiName;

		/// <summary>ステージ番号</summary>
		[UnityEngine.SerializeField]
		private ManualNumberDigit m_uiNumber;

		/// <summary>ボタンパーツのリスト</summary>
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<StgSelStageItemBtnParts> m_BtnParts;

		/// <summary>ステージ背景画像</summary>
		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx m_stageBGImg;

		/// <summary>アニメレイアウト</summary>
		private LanbeTix.Gfx.AbsoluteLayout m_selectAnimStageBG;

		/// <summary>背景UV</summary>
		private System.Collections.Generic.Dictionary<BGType, UnityEngine.Rect> m_stageBGUVs;

		/// <summary>ステージボタンクリック時コールバック</summary>
		public System.Action<int> OnClickStage { get; set; }

		/// <summary>ランクボタンクリック時コールバック</summary>
		public System.Action<int> OnClickRank { get; set; }

		/// <summary>難易度</summary>
		public DyConst.DifficultyType diffType
		{
			get { return m_diffType; }
			set { m_diffType = value; }
		}

		/// <summary>データ</summary>
		public LandeLor.Net.NetBattleGetStage.StageData stageData { get; set; }

		/// <summary>世界ID</summary>
		public int worldID { get; set; }

		/// <summary>ステージIndex</summary>
		public int stageID
		{
			get
			{
				if (null != stageData)
				{
					// The stage ID is the stage data's index, or 0 while no data is assigned.
					return stageData.index;
				}
				return 0;
			}
		}

		/// <summary>ステージ名</summary>
		public string stageName
		{
			get
			{
				// Normal quests build the name from world and stage. Events take it from the
				// sortie's event ID, so every stage of an event shows the same name. Any other
				// type, or a missing Database, gives an empty string.
				switch (this.questType)
				{
					case DyConst.QuestType.Normal:
						return DyUtility.GetStageName(worldID, stageID);

					case DyConst.QuestType.Event:
						if (null != LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance)
						{
							return DyUtility.GetEventStageName(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.sortieData.playAreaID.eventID);
						}
						break;
				}
				return string.Empty;
			}
		}

		/// <summary>世界のクエスト種別</summary>
		public DyConst.QuestType questType
		{
			get
			{
				if (null != LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance)
				{
					return (DyConst.QuestType)LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.sortieData.playAreaID.questType;
				}
				return DyConst.QuestType.Illegal;
			}
		}

		/// <summary>キャンペーンの数</summary>
		public int campaignCount
		{
			get
			{
				if (null != stageData)
				{
					// diffStageDic must hold an entry for the current diffType, or the dictionary
					// indexer throws KeyNotFoundException.
					LandeLor.Net.NetBattleGetStage.StageDifficultyData stageDiffData = stageData.diffStageDic[diffType];
					return stageDiffData.campaignList.Count;
				}
				return 0;
			}
		}

		/// <summary>キャンペーンデータ取得</summary>
		public LandeLor.Game.Common.CampaignData GetCampaignData(int index)
		{
			if (null != stageData)
			{
				LandeLor.Net.NetBattleGetStage.StageDifficultyData stageDiffData = stageData.diffStageDic[diffType];
				// An out-of-range index returns null instead of throwing.
				if (0 <= index && index < stageDiffData.campaignList.Count)
				{
					return stageDiffData.campaignList[index];
				}
			}

			return null;
		}

		/// <summary>クリア済みか</summary>
		public bool isCleared
		{
			get
			{
				if (null != stageData)
				{
					return stageData.diffStageDic[diffType].isCleared;
				}
				return false;
			}
		}

		/// <summary>レイアウトから初期化</summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			//アニメ用レイアウト取得
			m_animInOutAbs = layout.FindViewByExId("root_stage_select_01_sclobj_list") as LanbeTix.Gfx.AbsoluteLayout;
			m_selectAnimStageBG = layout.FindViewByExId("swtbl_stage_select_01_base_num_stage") as LanbeTix.Gfx.AbsoluteLayout;

			//背景UV取得
			string[] uvNames = {
				string.Empty,
				"stg_sel_stage_base",
				"stg_sel_stage_base_02",
				"stg_sel_evet_base",
			};
			// Builds one UV rect per BGType by looping up to the enum count and indexing uvNames.
			// A name the UV manager does not know gets an all-zero rect, so later lookups by
			// BGType always find a key.
			m_stageBGUVs = new System.Collections.Generic.Dictionary<BGType, UnityEngine.Rect>();
			for (int i = 0; i < LanbeTix.Utility.EnumCount<BGType>(); ++i)
			{
				LanbeTix.Gfx.TexUVData uv = uvMan.GetUVData(uvNames[i]);
				if (null != uv)
				{
					m_stageBGUVs.Add((BGType)i, LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uv));
				}
				else
				{
					m_stageBGUVs.Add((BGType)i, new UnityEngine.Rect(0.0f, 0.0f, 0.0f, 0.0f));
				}
			}

			return true;
		}

		/// <summary>開始用コルーチン</summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount();
			// Each restart hides every Rank-type button, while Select buttons are left as they
			// are.
			for (int i = 0; i < m_BtnParts.Count; ++i)
			{
				StgSelStageItemBtnParts btn = m_BtnParts[i];
				switch (btn.partsType)
				{
					case StgSelStageItemBtnParts.PartsType.Rank:
						//ランク表示ボタンを消す
						btn.SetVisible(false);
						break;
				}
			}

			SubRefreshCount();
			yield break;
		}

		/// <summary>終了用コルーチン生成</summary>
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();
			SubRefreshCount();
			yield break;
		}

		/// <summary>更新表示</summary>
		public void UpdateDisplay()
		{
			if (null != m_uiName)
			{
				m_uiName.text = stageName;
			}

			if (null != m_uiNumber)
			{
				m_uiNumber.SetNumber(stageID, false);
			}

			if (null != m_campaignList)
			{
				for (int i = 0; i < m_campaignList.Count; ++i)
				{
					QstCampaign campaign = m_campaignList[i];
					// Shows and fills only as many campaign slots as the current difficulty has
					// campaigns and hides the rest. Example: 3 slots with 2 campaigns shows slots
					// 0 and 1. Without stage data, every slot is hidden.
					campaign.isVisible = i < campaignCount;
					if (campaign.isVisible)
					{
						LandeLor.Game.Common.CampaignData campaignData = GetCampaignData(i);
						campaign.campaignData = campaignData;
						campaign.UpdateDisplay();
					}
				}
			}

			//難易度・クエストタイプ更新
			if (null != m_selectAnimStageBG)
			{
				// Normal quests pick the background by difficulty and sibling animation "1", and
				// events use the event background with "2". Other types fall back to the Normal
				// look. A Normal quest whose difficulty is not Easy, Normal or Hard keeps the
				// previous UV.
				switch (this.questType)
				{
					case DyConst.QuestType.Normal:
						switch (diffType)
						{
							case DyConst.DifficultyType.Easy:
								m_stageBGImg.uvRect = m_stageBGUVs[BGType.Easy];
								break;
							case DyConst.DifficultyType.Normal:
								m_stageBGImg.uvRect = m_stageBGUVs[BGType.Normal];
								break;
							case DyConst.DifficultyType.Hard:
								m_stageBGImg.uvRect = m_stageBGUVs[BGType.Hard];
								break;
						}
						m_selectAnimStageBG.StartSiblingAnimGoStop("1", "1");
						break;
					case DyConst.QuestType.Event:
						m_stageBGImg.uvRect = m_stageBGUVs[BGType.Event];
						m_selectAnimStageBG.StartSiblingAnimGoStop("2", "2");
						break;
					default:
						//それ以外はノーマル扱いにしておく
						m_selectAnimStageBG.StartSiblingAnimGoStop("1", "1");
						m_stageBGImg.uvRect = m_stageBGUVs[BGType.Normal];
						break;
				}
			}
		}

		/// <summary>強制OffIdle</summary>
		public void ForceOffIdle()
		{
			// Resets every button part; for Select parts this also clears their open flag.
			if (null != m_BtnParts)
			{
				for (int i = 0; i < m_BtnParts.Count; ++i)
				{
					m_BtnParts[i].ForceOffIdle();
				}
			}
		}

		/// <summary>ステージクリック時処理</summary>
		public void OnClick_Stage()
		{
			if (null != OnClickStage)
			{
				OnClickStage(stageID);
			}
		}

		/// <summary>ランククリック時処理</summary>
		public void OnClick_Rank()
		{
			if (null != OnClickRank)
			{
				OnClickRank(stageID);
			}
		}

		/// <summary>アニメ位置更新</summary>
		protected override void FindAppearLeaveAnimAbsolute()
		{
			// Looks the in/out layout up again from the runtime layout and starts its go_in
			// animation.
			m_animInOutAbs = layoutRuntime.Layout.FindViewByExId("root_stage_select_01_sclobj_list") as LanbeTix.Gfx.AbsoluteLayout;
			m_animInOutAbs.StartSiblingAnimGoStop("go_in", "go_in");
		}
	}
}
