/*
 * Displays one area of an event stage as a list entry: its name, difficulty text, a background cut
 * chosen by area type, a clear mark, and its reward icons with counts and received marks. The
 * owning menu assigns index, eventID, areaData and strDifficulty, then calls UpdateDisplay to push
 * them into the widgets. Subclasses fill m_bgUVs and m_viewClearMark during InitializeFromLayout.
 * A completed press on the button part reaches OnClick_Select, which passes index up to the
 * nearest parent BaseRootMenu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Dy.EventPic;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventPic.Base
{
	public class BaseAreaListItem : UIObject
	{
		[SerializeField]
		protected Text m_uiAreaName;

		[SerializeField]
		protected Text m_uiDifficulty;

		[SerializeField]
		protected RawImageEx m_uiBG;

		[SerializeField]
		protected List<RawImageEx> m_uiRewardCompList;

		[SerializeField]
		protected List<LoadImageIcon> m_uiRewardImageList;

		[SerializeField]
		protected List<ManualNumberDigit> m_uiRewardNumList;

		[SerializeField]
		protected BaseAreaListItemBtnParts m_btnParts;

		/// <summary>
		/// Background UV rects indexed by areaType. UpdateDisplay skips the background while this
		/// is null, so the array must be long enough for every areaType value the item can report.
		/// </summary>
		protected Rect[] m_bgUVs;

		/// <summary>
		/// Clear-mark view, shown only when isCleared is true. It stays null unless a subclass
		/// looks it up.
		/// </summary>
		protected ViewBase m_viewClearMark;

		/// <summary>
		/// Position of this entry in the parent menu's area list. OnClick_Select sends it back to
		/// BaseRootMenu.OnClick_Area as the list index.
		/// </summary>
		public int index;

		public int eventID;

		public NetBattleGetStage.AreaData areaData
		{
			get;
			set;
		}

		public string strDifficulty
		{
			get;
			set;
		}

		protected virtual int difficulty
		{
			get
			{
				if (areaData != null)
				{
					return areaData.difficultyValue;
				}
				return 0;
			}
		}

		protected virtual string areaName
		{
			get
			{
				if (areaData != null)
				{
					return DyUtility.GetPickUpEventStageName(eventID, areaData.index);
				}
				return string.Empty;
			}
		}

		protected virtual bool isCleared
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

		protected virtual int areaType
		{
			get
			{
				if (areaData != null)
				{
					return areaData.areaType;
				}
				return 0;
			}
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		/// <summary>
		/// Empties and hides every reward icon, with the work wrapped in the refresh counter.
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();
			for (int i = 0; i < m_uiRewardImageList.Count; i++)
			{
				m_uiRewardImageList[i].RemoveImage();
				m_uiRewardImageList[i].isVisible = false;
			}
			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// Resets all three reward slot lists to hidden. It yields one frame before
		/// SubRefreshCount, so the refresh count stays raised across that frame.
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount();
			for (int i = 0; i < m_uiRewardCompList.Count; i++)
			{
				m_uiRewardCompList[i].enabled = false;
			}
			for (int j = 0; j < m_uiRewardImageList.Count; j++)
			{
				m_uiRewardImageList[j].isVisible = false;
			}
			for (int k = 0; k < m_uiRewardNumList.Count; k++)
			{
				m_uiRewardNumList[k].SetEnable(false);
			}
			yield return null;
			SubRefreshCount();
		}

		public virtual void SetEnableTouch(bool _isEnable)
		{
			if (m_btnParts != null)
			{
				m_btnParts.SetEnableTouch(_isEnable);
			}
		}

		/// <summary>
		/// The idle state is always cleared first. Passing true also makes the button untouchable;
		/// passing false only clears the idle state.
		/// </summary>
		public virtual void SetEnableLock(bool _isEnable)
		{
			if (m_btnParts != null)
			{
				m_btnParts.ForceOffIdle();
				if (_isEnable)
				{
					m_btnParts.SetImpossibleTouch();
				}
			}
		}

		public virtual void UpdateDisplay()
		{
			if (m_uiAreaName != null)
			{
				m_uiAreaName.text = areaName;
			}
			if (m_uiDifficulty != null)
			{
				m_uiDifficulty.text = strDifficulty;
			}
			// m_bgUVs is indexed directly by areaType, so an areaType outside the array length
			// would go out of range. The subclasses clamp it for this reason.
			if (m_uiBG != null && m_bgUVs != null)
			{
				m_uiBG.uvRect = m_bgUVs[areaType];
			}
			if (m_viewClearMark != null)
			{
				m_viewClearMark.enabled = isCleared;
			}
			// Every slot is hidden first, so slots used by a previous areaData do not stay
			// visible. This part reads areaData.rewardCount, so areaData must be assigned by then.
			if (m_uiRewardCompList == null || m_uiRewardImageList == null)
			{
				return;
			}
			for (int i = 0; i < m_uiRewardCompList.Count; i++)
			{
				m_uiRewardCompList[i].enabled = false;
			}
			for (int j = 0; j < m_uiRewardImageList.Count; j++)
			{
				m_uiRewardImageList[j].isVisible = false;
			}
			for (int k = 0; k < m_uiRewardNumList.Count; k++)
			{
				m_uiRewardNumList[k].SetEnable(false);
			}
			// num becomes the first slot for this area, computed as 0+1+…+(n-1) with n = min(3,
			// rewardCount). One reward uses slot 0. Two rewards use slots 1–2. Three or more start
			// at slot 3, for example slots 3–5 for three rewards. This lets one shared set of
			// slots hold separate layouts for one, two and three rewards.
			int num = 0;
			int num2 = 0;
			for (int l = 0; l < Mathf.Min(3, areaData.rewardCount); l++)
			{
				num += num2;
				num2++;
			}
			for (int m = 0; m < areaData.rewardCount; m++)
			{
				int num3 = num + m;
				// A reward whose slot index is beyond any of the three lists is skipped, so the
				// lists bound how many rewards can be drawn.
				if (num3 < m_uiRewardCompList.Count && num3 < m_uiRewardImageList.Count && num3 < m_uiRewardNumList.Count)
				{
					NetBattleGetStage.RewardData rewardData = areaData.GetRewardData(m);
					m_uiRewardCompList[num3].enabled = rewardData.isRecieved;
					m_uiRewardImageList[num3].isVisible = true;
					m_uiRewardImageList[num3].SetItemImage(rewardData.itemID, 1);
					// The count digits are shown only when more than one item is given; a single
					// item shows just the icon.
					if (1 < rewardData.numItem)
					{
						m_uiRewardNumList[num3].SetEnable(true);
						m_uiRewardNumList[num3].SetNumber(rewardData.numItem, false);
					}
				}
			}
		}

		/// <summary>
		/// Walks up the transform hierarchy to the nearest BaseRootMenu. If none is found, the
		/// click is ignored.
		/// </summary>
		public void OnClick_Select()
		{
			BaseRootMenu parentMenu = LayoutUGUIUtility.GetParentComponent<BaseRootMenu>(base.transform);
			if (null != parentMenu)
			{
				parentMenu.OnClick_Area(index);
			}
		}
	}
}
