/*
 * Shows a grid of "achieved" marker views, up to 5 stages by 9 rewards, found by layout ID,
 * together with an image loaded for the event. UpdateDisplay hides every marker and then enables
 * each one whose server state reports Achived > 0. Stage i of the state list maps to stage index
 * i. Co_Clear wraps the base clear and the image removal between the refresh counter calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	public class EventDetailHighScoreReward : EventBigDetailItemBase
	{
		/// <summary>
		/// These limits bound the layout search in InitializeFromLayout.
		/// </summary>
		static readonly int StageNumMax = 5;
		static readonly int RewardNumMax = 9;


		public static int StageNum = 4;
		public static int RewardNum = 4;




		#region SerializeField
		[SerializeField]
		LoadImageIcon m_loadImage;
		#endregion
		#region Variables
		Dictionary<int, Dictionary<int, ViewBase>> m_vbDicAchieved;
		#endregion

		#region Functions
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_vbDicAchieved = new Dictionary<int, Dictionary<int, ViewBase>>();
			for(int i = 0; i < StageNumMax; i++)
			{
				Dictionary<int, ViewBase> rewardDic = new Dictionary<int, ViewBase>();
                for (int j = 0; j < RewardNumMax; j++)
				{
					// The IDs are 1-based and the reward number is zero-padded, while the
					// dictionary keys stay 0-based. For example, i=0, j=0 gives "get_1_01", and
					// i=4, j=8 gives "get_5_09".
					string id = string.Format("get_{0}_{1:D2}", i+1, j+1);
					ViewBase vb = layout.FindViewById(id);
					// Missing views are skipped and stages with no views are left out, so the
					// dictionaries can be sparse. getViewBase handles the gaps.
					if(vb != null)
					{
						rewardDic.Add(j, vb);
					}
                }
				if(rewardDic.Count > 0)
				{
					m_vbDicAchieved.Add(i, rewardDic);
				}

			}


			return true;
		}

		public override IEnumerator Co_Restart()
		{
			yield return StartCoroutine(base.Co_Restart());
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			// The counter is raised before the base clear and lowered only after the image has
			// been removed.
			AddRefreshCount();
			yield return StartCoroutine(base.Co_Clear());
			if (null != m_loadImage)
			{
				m_loadImage.RemoveImage();
            }
			SubRefreshCount();
		}
		public override void UpdateDisplay()
		{
			// All markers are reset first, so markers enabled by an earlier call do not stay on.
			foreach(KeyValuePair<int, Dictionary<int, ViewBase>> kv in m_vbDicAchieved)
			{
				Dictionary<int, ViewBase> rewardDic = kv.Value;
				foreach (KeyValuePair<int, ViewBase> vb in rewardDic)
				{
					vb.Value.enabled = false;
				}
			}
			// The image is set even when netData is null.
			m_loadImage.SetImage(Common.TextureLoader.TextureType.EventDetailHighScoreReward, eventID);
			if(netData != null)
			{
				List<NetEventGetRanking.NetScoreRewardState> stateList = netData.retScoreRewardStateList;
				if (stateList != null)
				{
					for (int i = 0; i < stateList.Count; i++)
					{
						NetEventGetRanking.NetScoreRewardState rewardState = stateList[i];
						// For example, state index 1, entry 2 maps to the view "get_2_03". Entries
						// that have no layout view resolve to null and are skipped.
						for (int j = 0; j < rewardState.CountList; j++)
						{
							NetEventGetRanking.NetScoreRewardState.nData data = rewardState.Get(j);
							ViewBase viewBase = getViewBase(i, j);
							if (viewBase == null)
							{
								continue;
							}
							viewBase.enabled = (data.Achived > 0);
						}
					}

				}
			}
		}

		/// <summary>
		/// Returns null when the dictionary, the stage or the reward is missing.
		/// </summary>
		ViewBase getViewBase(int _stageIdx, int _rewadIdx)
		{
			if (m_vbDicAchieved == null) return null;
			if (!m_vbDicAchieved.ContainsKey(_stageIdx)) return null;
			if (!m_vbDicAchieved[_stageIdx].ContainsKey(_rewadIdx)) return null;
			return m_vbDicAchieved[_stageIdx][_rewadIdx];
		}

		#endregion
	}
}
