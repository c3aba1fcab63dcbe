/*
 * Shows one event area as a cell in a scroll list. The owning view sets eventID, index and
 * areaData, then calls UpdateDisplay, which writes the name, difficulty text, background UV, clear
 * mark and reward slots. Rewards from four separate lists are counted and indexed as a single
 * sequence through rewardCount and GetRewardData. Lock and touch changes are passed to the button
 * parts, and a decided press reports this cell's index through onClickSelect.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventPic3001
{
	public class RootMenuListItem : UIObject
	{
		[SerializeField]
		private Text m_uiAreaName;
		[SerializeField]
		private Text m_uiDifficulty;
		[SerializeField]
		private RawImageEx m_uiBG;

		/// <summary>
		/// These three slot lists work in parallel: slot n uses entry n of each list, and a slot is
		/// filled only when n is valid in all three.
		/// </summary>
		[SerializeField]
		private List<RawImageEx> m_uiRewardCompList;
		[SerializeField]
		private List< LoadImageIcon> m_uiRewardImageList;
		[SerializeField]
		private List<ManualNumberDigit> m_uiRewardNumList;

		[SerializeField]
		private RootMenuListItemBtnParts m_btnParts;

		/// <summary>
		/// Built in InitializeFromLayout with one rect per AreaType entry and indexed by the
		/// clamped areaType.
		/// </summary>
		private Rect[] m_bgUVs;
		private ViewBase m_viewClearMark;

		public int index;
		public int eventID;

		public System.Action<int> onClickSelect
		{
			get;
			set;
		}

		public enum AreaType
		{
			Normal = 0,
			Hard,
			SuperHard,
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout(layout, uvMan);

			m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");

			StringBuilder sb = new StringBuilder( "btn_stage_{0:D2}".Length + 8);

			// Sized by the AreaType count; "btn_stage_01" goes to index 0, and a name missing from
			// the atlas gets an all-zero rect.
			m_bgUVs = new Rect[Utility.EnumCount<AreaType>()];
			for( int i = 0; i < m_bgUVs.Length; i++)
			{
				sb.Clear();
				sb.AppendFormat("btn_stage_{0:D2}",(i + 1));
				TexUVData texUv = uvMan.GetUVData(sb.ToString());
				
				if (texUv != null)
				{
					m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUv);
				}
				else
				{
					m_bgUVs[i] = new Rect(0f, 0f, 0f, 0f);
				}
			}

			return true;
		}

		public NetBattleGetStage.AreaData areaData
		{
			get; set;
		}

		public int difficulty
		{
			get
			{
				return (areaData != null)
					? areaData.difficultyValue
					: 0;
			}
		}

		public string areaName
		{
			get{
				if(areaData != null)
				{
					// The name depends on both eventID and the area's index, so eventID has to be
					// set before UpdateDisplay reads it.
					return DyUtility.GetPickUpEventStageName(eventID,areaData.index);
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public string difficultyText
		{
			get{
				// Gives text only when the "pic_event_3001" bank exists. The label uses the
				// difficulty value padded to two digits, so difficulty 3 looks up
				// "area_difficulty_03".
				if( areaData != null && 
					Singleton<MessageManager>.Instance.IsExistBank( "pic_event_3001" ) )
				{
					string labelName =  string.Format("area_difficulty_{0:D2}", areaData.difficultyValue);
					return Singleton<MessageManager>.Instance.GetMessage("pic_event_3001", labelName);
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public bool isCleared
		{
			get
			{
				return (areaData != null)
					? areaData.isCleared
					: false;
			}
		}

		public int areaType
		{
			get{
				if(areaData != null)
				{
					// With three AreaType entries the range is 0 to 2, so a type of 5 gives 2.
					// That keeps UpdateDisplay's m_bgUVs index in bounds.
					return Mathf.Clamp( areaData.areaType, 0, Utility.EnumCount<AreaType>() - 1 );
				}
				return 0;
			}
		}


        /// <summary>
        /// Adds the four list counts together. Example: 2 rewards, 1 rank, 0 perfect and 1 score
        /// give 4. Without area data the count is 0.
        /// </summary>
        public int rewardCount
        {
            get
            {
                int ret = 0;
                if (areaData != null)
                {
                    ret += areaData.rewardList.Count;
                    ret += areaData.achieveRankList.Count;
                    ret += areaData.achievePerfectList.Count;
                    ret += areaData.achieveScoreList.Count;
                }
                return ret;
            }
        }

        /// <summary>
        /// Walks the lists in a fixed order, subtracting each skipped list's count. With counts 2,
        /// 1, 0, 1, index 3 becomes 1 after the rewards, 0 after the rank list, skips the empty
        /// perfect list, and returns achieveScoreList[0]. An index out of range, or missing area
        /// data, returns null.
        /// </summary>
        public NetBattleGetStage.RewardData GetRewardData( int _index )
        {
            if (0 <= _index && _index < rewardCount)
            {
                if (_index < areaData.rewardList.Count)
                {
                    return areaData.rewardList[_index];
                }
                _index -= areaData.rewardList.Count;
                if (_index < areaData.achieveRankList.Count)
                {
                    return areaData.achieveRankList[_index];
                }
                _index -= areaData.achieveRankList.Count;
                if (_index < areaData.achievePerfectList.Count)
                {
                    return areaData.achievePerfectList[_index];
                }
                _index -= areaData.achievePerfectList.Count;
                if (_index < areaData.achieveScoreList.Count)
                {
                    return areaData.achieveScoreList[_index];
                }
            }
            return null;
        }

        public void SetEnableTouch( bool _isEnable )
        {
            if (m_btnParts != null)
            {
                m_btnParts.SetEnableTouch(_isEnable);
            }
        }

        /// <summary>
        /// ForceOffIdle runs in both cases; only locking adds SetImpossibleTouch, so unlocking just
        /// resets the button state.
        /// </summary>
        public void SetEnableLock( bool _isEnable )
        {
            if(m_btnParts != null)
            {
                m_btnParts.ForceOffIdle();
                if (_isEnable)
                {
                    m_btnParts.SetImpossibleTouch();
                }
            }
        }

        public void UpdateDisplay()
        {
            if(m_uiAreaName != null)
            {
                m_uiAreaName.text = this.areaName;
            }
            if(m_uiDifficulty != null)
            {
                m_uiDifficulty.text = this.difficultyText;
            }
            if(m_uiBG != null)
            {
                if(m_bgUVs != null)
                {
                    m_uiBG.uvRect = m_bgUVs[areaType];
                }
            }
            if( m_viewClearMark != null )
            {
                m_viewClearMark.enabled = this.isCleared;
            }
            // First clears every slot: completion marks off, images removed and hidden, numbers
            // disabled. The loop below then fills only the slots in use.
            if( m_uiRewardCompList != null && m_uiRewardImageList != null )
            {
                for( int i = 0; i < m_uiRewardCompList.Count; i++ )
                {
                    m_uiRewardCompList[i].enabled = false;
                }
                for( int j = 0; j < m_uiRewardImageList.Count; j++ )
                {
                    m_uiRewardImageList[j].RemoveImage();
                    m_uiRewardImageList[j].isVisible = false;
                }
                for( int k = 0; k < m_uiRewardNumList.Count; k++ )
                {
                    m_uiRewardNumList[k].SetEnable(false);
                }
                // Sets the first slot used: the loop adds 0, then 1, then 2 for at most three
                // rounds. One reward starts at slot 0, two start at slot 1, and three or more
                // start at slot 3.
                int disableStart = 0;
                int enableNum = 0;
                for(int it = 0;it < Mathf.Min(3 , rewardCount);it++ )
                {
                    disableStart += enableNum;
                    enableNum += 1;
                }
                // Reward l goes into slot l + disableStart. The completion mark reflects
                // isRecieved, and the number is shown only when the item count is above 1.
                for( int l = 0; l < rewardCount; l++ )
                {
                    int index = l + disableStart;
                    if (index < m_uiRewardCompList.Count && index < m_uiRewardImageList.Count && index < m_uiRewardNumList.Count )
                    {
                        var reward = this.GetRewardData(l);
                        m_uiRewardCompList[index].enabled = reward.isRecieved;
                        m_uiRewardImageList[index].isVisible = true;
                        m_uiRewardImageList[index].SetItemImage( reward.itemID, 1);
                        if (1 < reward.numItem)
                        {
                            m_uiRewardNumList[index].SetEnable(true);
                            m_uiRewardNumList[index].SetNumber( reward.numItem, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports this cell's index to whoever is assigned; the view sets OnClick_Area here on
        /// every bind.
        /// </summary>
        public void OnClick_Select()
        {
            if(onClickSelect != null)
            {
                onClickSelect(this.index);
            }
        }
	}
}
