/*
 * Shows one area cell in the stage selection list: area number, high score, clear rank, difficulty
 * background, completion mark, ranking marker, drop item icons and a subtitle chosen by quest
 * type. InitializeFromLayout builds UV rectangle tables for rank, difficulty background and event
 * class, and finds the switch animations. UpdateDisplay reads areaData, difficulty, showMode and
 * FlagRankingTarget and picks entries from those tables. Quest type and event ID come from the
 * database's current sortie data rather than from areaData, so every cell shares them. Taps report
 * areaID through OnClickArea and OnClickReward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Net;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>シーンダイバークエスト選択用ステージセルクラス.</summary>
	public class StgSelAreaItem : UIObject
	{
		/// <summary>エリア番号用ビュー.</summary>
		[SerializeField]
		private ManualNumberDigit m_uiAreaNumber;
		/// <summary>スコア用ビュー.</summary>
		[SerializeField]
		private ManualNumberDigit m_uiScore;
		/// <summary>ランク用ビュー.</summary>
		[SerializeField]
		private RawImageEx m_uiRank;
		/// <summary>ベースビュー.</summary>
		[SerializeField]
		private RawImageEx m_uiBG;
		/// <summary>コンプリート用ビュー.</summary>
		[SerializeField]
		private RawImageEx m_uiComplete;
		/// <summary>イベントクエストのランク用ビュー.</summary>
		[SerializeField]
		private RawImageEx m_uiEvClass;

		/// <summary>ドロップリスト.</summary>
		[SerializeField]
		private List<LoadImageIcon> m_uiDropList;

		/// <summary>サブタイトル.</summary>
		[SerializeField]
		private Text m_txtSubTitle;

		/// <summary>サブ内容物切替アニメ、.</summary>
		private AbsoluteLayout m_animSwitchSubTitle;
		/// <summary>サブ内容物切替アニメ、.</summary>
		private AbsoluteLayout m_animSwitchAbs;
		/// <summary>独立したアイテムの切り替え用.</summary>
		private AbsoluteLayout m_animItemSwitchAbs;

		/// <summary>コンプリートのViewBase.</summary>
		private ViewBase m_completeView;
		private ViewBase m_vbRankingTarget;

		/// <summary>ランクのUVリスト.</summary>
		private Rect[] m_rankUVs;
		/// <summary>背景のUVリスト.</summary>
		private Rect[] m_bgUVs;
		/// <summary>ランク用UVリスト.</summary>
		private Rect[] m_evClassUVs;


		//----------------------
		private bool m_b_rankingTarget;

		/// <summary>選択時.</summary>
		public System.Action<int> OnClickArea { get; set; }
		/// <summary>報酬表示時.</summary>
		public System.Action<int> OnClickReward { get; set; }

		//--------------------------------------------------------------
		// 公開メンバ.
		/// <summary>表示モード.</summary>
		public StgSelConst.ShowMode showMode;
		/// <summary>ステージ難易度.</summary>
		public DyConst.DifficultyType difficulty = DyConst.DifficultyType.Normal;

		//--------------------------------------------------------------
		// UIObject.

		/// <summary>独自UVリスト用に.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// 可能UV作成.
			m_rankUVs = new Rect[LanbeTix.Utility.EnumCount<DyConst.BattleRankType>()];
			for (int cnt = 0; cnt < m_rankUVs.Length; cnt++)
			{
				var data = uvMan.GetUVData(string.Format("stg_sel_btn_list_rank{0}", cnt));
				if (data != null)
				{
					m_rankUVs[cnt] = LayoutUGUIUtility.MakeUnityUVRect(data);
				}
				else
				{
					m_rankUVs[cnt] = new Rect(0, 0, 0, 0);
				}
			}
			// Three backgrounds indexed by difficulty. Slot cnt reads the entry numbered cnt + 1
			// in two digits, so slot 0 reads _01_base. UpdateDisplay indexes this table with
			// (int)difficulty, which must stay within 0 to 2.
			m_bgUVs = new Rect[3];
			for (int cnt = 0; cnt < m_bgUVs.Length; cnt++)
			{
				var data = uvMan.GetUVData(string.Format("stg_sel_btn_list_defficulty_{0:D2}_base", cnt + 1));
				m_bgUVs[cnt] = LayoutUGUIUtility.MakeUnityUVRect(data);
			}

			//--------------------------------------------------------------
			m_evClassUVs = new Rect[4];
			for (int cnt = 0; cnt < m_evClassUVs.Length; cnt++)
			{
				var data = uvMan.GetUVData(string.Format("stg_sel_event_class_{0:D2}", cnt + 1));
				if (data != null)
				{
					m_evClassUVs[cnt] = LayoutUGUIUtility.MakeUnityUVRect(data);
				}
			}

			//--------------------------------------------------------------

			// コンプリートUV取得.
			if (m_uiComplete != null)
			{
				// Without a complete image assigned, m_completeView stays null and UpdateDisplay
				// skips the completion mark.
				m_completeView = layoutRuntime.FindViewBase(m_uiComplete.rectTransform);
			}

			// サブタイトル切り替え.
			m_animInOutAbs = layout.FindViewByExId( "root_stage_select_02_sclobj_list" ) as AbsoluteLayout;
			m_animSwitchAbs = layout.FindViewByExId("swtbl_stage_select_list_sub_list") as AbsoluteLayout;
			m_animItemSwitchAbs = layout.FindViewByExId("swtbl_item_icon_01") as AbsoluteLayout;
			m_animSwitchSubTitle = layout.FindViewByExId("swtbl_stage_select_list_sub_title_class") as AbsoluteLayout;

			m_vbRankingTarget = layout.FindViewByExId("sw_stage_select_list_sub_view02_ranking_target");

			return true;
		}
		/// <summary>シーン用.</summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Initialize
			// 表示アイコンを外しておく.
			if (m_uiDropList != null)
			{
				for (int cnt = 0; cnt < m_uiDropList.Count; cnt++)
				{
					// Drop icons release their images, so a cleared cell shows none until
					// UpdateDisplay sets them again.
					m_uiDropList[cnt].RemoveImage();
				}
			}

			SubRefreshCount();

			yield break;
		}

		/// <summary>エリアデータ.</summary>
		public NetBattleGetStage.AreaData areaData { get; set; }
		public bool FlagRankingTarget { get; set; }

		/// <summary>クエストの種別を取得.</summary>
		public DyConst.QuestType questType
		{
			get
			{
				var db = SingletonBehaviour<Database>.Instance;
				if (db != null)
				{
					// The type comes from the sortie data that all cells share, not from areaData.
					// Illegal is returned when no Database instance exists.
					return (DyConst.QuestType)db.school.sortieData.playAreaID.questType;
				}
				return DyConst.QuestType.Illegal;
			}
		}

		/// <summary>イベントのクエストの場合取得.</summary>
		public int eventID
		{
			get
			{
				var db = SingletonBehaviour<Database>.Instance;
				if (db != null)
				{
					int eventID = db.school.sortieData.playAreaID.eventID;
					return eventID;
				}
				return 0;
			}
		}

		/// <summary>ステージID.</summary>
		public int stageID { get; set; }

		/// <summary>エリアID.</summary>
		public int areaID
		{
			get
			{
				if (areaData != null)
				{
					return areaData.index;
				}
				return 0;
			}
		}

		/// <summary>クリアしているかどうか.</summary>
		public bool isCleared
		{
			get
			{
				if (areaData != null)
				{
					return areaData.isCleared;
				}
				return false;
			}
		}
		/// <summary>ランク取得.</summary>
		public DyConst.BattleRankType rank
		{
			get
			{
				// A missing areaData or an uncleared area gives Illegal, so no rank is reported
				// for an uncleared area.
				if (areaData != null && areaData.isCleared)
				{
					return areaData.rank;
				}
				return DyConst.BattleRankType.Illegal;
			}
		}
		/// <summary>ハイスコア!.</summary>
		public int highScore
		{
			get
			{
				if (areaData != null)
				{
					return areaData.highScore;
				}
				return 0;
			}
		}
		/// <summary>エリア攻略完了フラグを取得.</summary>
		public bool isComplete
		{
			get
			{
				if (areaData != null)
				{
					// An area counts as complete only when the reward, the rank achievement, the
					// perfect achievement and every score achievement have been received. An empty
					// achieveScoreList adds no condition, and a null areaData counts as not
					// complete.
					if (!areaData.isReceiveReward)
					{
						return false;
					}
					if (!areaData.isReceiveAchieveRank)
					{
						return false;
					}
					if (!areaData.isReceiveAchievePerfect)
					{
						return false;
					}
					for (int cnt = 0; cnt < areaData.achieveScoreList.Count; cnt++)
					{
						if (!areaData.achieveScoreList[cnt].isRecieved)
						{
							return false;
						}
					}
					return true;
				}
				return false;
			}
		}
		/// <summary>ドロップアイテム要素数.</summary>
		public int dropItemCount
		{
			get
			{
				if (areaData != null)
				{
					return areaData.dropList.Count;
				}
				return 0;
			}
		}
		/// <summary>ドロップアイテムID.</summary>
		public int GetDropItem(int index)
		{
			// An out-of-range index or a missing areaData returns -1 instead of an item ID.
			if (areaData != null)
			{
				if (0 <= index && index < areaData.dropList.Count)
				{
					return areaData.dropList[index].itemID;
				}
			}
			return -1;
		}
		/// <summary>アイテムバージョン.</summary>
		public int GetDropItemVersion(int index)
		{
			return 1;
		}
		//--------------------------------------------------------------
		// 表示切替操作.
		/// <summary>構成データを元に表示状態を切り替え.</summary>
		public void UpdateDisplay()
		{
			if (m_uiAreaNumber != null)
			{
				m_uiAreaNumber.SetNumber(areaID, false);
			}
			if (m_uiScore != null)
			{
				m_uiScore.SetNumber(highScore, false);
			}
			if (m_uiRank != null)
			{
				if (isCleared)
				{
					// Cleared areas use the UV at the rank's integer value. Uncleared areas use
					// slot 0.
					m_uiRank.uvRect = m_rankUVs[(int)rank];
				}
				else
				{
					m_uiRank.uvRect = m_rankUVs[0];
				}
			}
			if (m_uiBG != null)
			{
				m_uiBG.uvRect = m_bgUVs[(int)this.difficulty];
			}
			if (m_completeView != null)
			{
				m_completeView.enabled = isComplete;
			}
			if (m_vbRankingTarget != null)
			{
				m_vbRankingTarget.enabled = FlagRankingTarget;
			}
			if (m_uiDropList != null)
			{
				// Icons are set for the first min(dropItemCount, m_uiDropList.Count) drops. Drops
				// beyond the available icon slots are not shown.
				for (int cnt = 0; cnt < dropItemCount; cnt++)
				{
					if (cnt < m_uiDropList.Count)
					{
						var iconObj = m_uiDropList[cnt];
						iconObj.SetItemImage(GetDropItem(cnt), GetDropItemVersion(cnt));
					}
				}
			}
			// 表示モード.
			if( m_animSwitchAbs != null ){
				// The Score mode plays switch state 1. Every other mode plays state 2.
				switch (showMode)
				{
					case StgSelConst.ShowMode.Score: 
						m_animSwitchAbs.StartSiblingAnimGoStop("1", "1"); 
						break;
					default:
						m_animSwitchAbs.StartSiblingAnimGoStop("2", "2");
						break;
				}
			}
			if (m_animSwitchSubTitle != null)
			{
				switch (questType)
				{
					case DyConst.QuestType.Normal:
						m_animSwitchSubTitle.StartSiblingAnimGoStop("1", "1");
						break;
					case DyConst.QuestType.Event:
						// Events with main ID 1 show the text subtitle (state 3). Other events and
						// unknown quest types show the class icon (state 2) from slot areaID - 1,
						// clamped to 0..3, so area 1 uses slot 0 and area 6 uses slot 3.
						var eventQuestMainID = DyConst.GetEventQuestMainID(eventID);
						switch (eventQuestMainID)
						{
							case 1:
								m_animSwitchSubTitle.StartSiblingAnimGoStop("3", "3");
								m_txtSubTitle.text = DyUtility.GetEventAreaTypeName(eventID, areaID);
								break;
							default:
								var v = Mathf.Clamp(areaID - 1, 0, m_evClassUVs.Length - 1);
								m_animSwitchSubTitle.StartSiblingAnimGoStop("2", "2");
								m_uiEvClass.uvRect = m_evClassUVs[v];
								break;
						}
						break;
					default:
						m_animSwitchSubTitle.StartSiblingAnimGoStop("2", "2");
						m_uiEvClass.uvRect = m_evClassUVs[Mathf.Clamp(areaID - 1, 0, m_evClassUVs.Length - 1)];
						break;
				}
			}
			// アイテム表示切替.
			if (m_animItemSwitchAbs != null)
			{
				// The switch state is the drop count minus one, floored at zero. So 3 drops select
				// state 2, while 0 or 1 drop both select state 0.
				var index = dropItemCount - 1;
				if (index < 0)
				{
					index = 0;
				}
				m_animItemSwitchAbs.StartSiblingAnimGoStop(index, index);
			}
		}
		//--------------------------------------------------------------
		/// <summary>タップ時.</summary>
		public void OnClick_Area()
		{
			if (OnClickArea != null)
			{
				// areaID is 0 when areaData is unset.
				OnClickArea(areaID);
			}
		}
		/// <summary>獲得報酬の受取、.</summary>
		public void OnClick_Reward()
		{
			if (OnClickReward != null)
			{
				OnClickReward(areaID);
			}
		}
	}
}
