/*
 * One row of the main stage scroll list that holds an area record and paints the record's clear
 * state, rank, high score and reward completion onto its area button. InitializeFromLayout builds
 * the rank rectangle table once. The owning list then sets areaData, StageName and the button
 * indices and calls UpdateDisplay, which reads that table, so initialization must come first. With
 * no area record, each derived value falls back to not cleared, Illegal rank, zero score and not
 * complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1021
{
	public class MainStgSelItm : UIObject
	{
		[UnityEngine.SerializeField]
		public CommonStgBtnParts m_areaButton;
		[UnityEngine.SerializeField]
		public CommonStgBtnParts m_rewardButton;

		public Action<int> OnClickArea { get; set; }
		public Action<int> OnClickReward { get; set; }

		public string StageName { get; set; }

		private ViewBase m_completeView;

		private UnityEngine.Rect[] m_rankUVs;
		private UnityEngine.Rect[] m_bgUVs;
		private UnityEngine.Rect[] m_evClassUVs;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// There is one rectangle per BattleRankType value, from keys stg_sel_btn_list_rank0,
			// rank1 and so on, and UpdateDisplay indexes it by the enum's integer value. A missing
			// key leaves an empty rectangle, so the rank image shows nothing.
			m_rankUVs = new UnityEngine.Rect[Utility.EnumCount<DyConst.BattleRankType>()];
			for (int i = 0; i < m_rankUVs.Length; ++i)
			{
				string key = string.Format("stg_sel_btn_list_rank{0}", i);
				TexUVData uv = uvMan.GetUVData(key);
				if (uv != null)
				{
					m_rankUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
				}
				else
				{
					m_rankUVs[i] = new UnityEngine.Rect(0f, 0f, 0f, 0f);
				}
			}

			// The row's in/out animation root goes into the base class field and is put in its
			// default pose.
			m_animInOutAbs = (layout.FindViewByExId("root_stg_01_sel_layout_root") as AbsoluteLayout);
			m_animInOutAbs.StartAllAnimDefault();
			m_completeView = layout.FindViewByExId("root_stg_01_sel_ic_reword_comp");

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_animInOutAbs.StartAllAnimDefault();

			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			SubRefreshCount();
			yield break;
		}

		public NetBattleGetStage.AreaData areaData { get; set; }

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

		/// <summary>
		/// An uncleared area gives Illegal even if its record holds a rank.
		/// </summary>
		public DyConst.BattleRankType rank
		{
			get
			{
				if (areaData != null && areaData.isCleared)
				{
					return areaData.rank;
				}
				return DyConst.BattleRankType.Illegal;
			}
		}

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

		/// <summary>
		/// The row is complete only when the reward, the rank achievement, the perfect achievement
		/// and every score achievement have been received. An empty score list adds no condition.
		/// </summary>
		public bool isComplete
		{
			get
			{
				if (areaData != null)
				{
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
					for (int i = 0; i < areaData.achieveScoreList.Count; ++i)
					{
						if (!areaData.achieveScoreList[i].isRecieved)
						{
							return false;
						}
					}
					return true;
				}
				return false;
			}
		}

		public void UpdateDisplay()
		{
			if (null != m_areaButton)
			{
				m_areaButton.m_txtStageName.text = StageName;
				m_areaButton.m_uiScore.SetNumber(highScore, false);
				if (isCleared)
				{
					m_areaButton.m_imgRank.uvRect = m_rankUVs[(int)rank];
				}
				else
				{
					m_areaButton.m_imgRank.uvRect = m_rankUVs[(int)DyConst.BattleRankType.Illegal];
				}
			}
			if(m_completeView != null)
			{
				m_completeView.enabled = isComplete;
			}
		}
	}
}
