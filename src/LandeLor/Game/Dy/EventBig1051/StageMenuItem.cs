/*
 * Represents one row of the stage list. StageMenuView fills the public properties (area data,
 * stage index, name, lock message, unlock flag) and then calls UpdateDisplay, which redraws the
 * button, background, clear and new marks and reward slots. Co_Restart hides the row's control
 * view and attaches a loaded CmnNewItem prefab under the new-mark view, and Co_Clear frees that
 * prefab. CallEnableView shows the control view again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class StageMenuItem : UIObject
	{
		[SerializeField]
		private BaseMenuBtnParts m_btnBattleArea;

		[SerializeField]
		private Text m_txtStageName;

		[SerializeField]
		private RawImageEx m_imgBG;

		[SerializeField]
		private List<LoadImageIcon> m_loadimgRewardList;

		[SerializeField]
		private List<ManualNumberDigit> m_numRewardList;

		[SerializeField]
		private Text m_txtLock;

		/// <summary>
		/// Ten background UV rects indexed by StageIdx, so StageIdx must be 0 to 9.
		/// </summary>
		private List<Rect> m_bgUVs;

		private ViewBase m_vbCtrl;

		private ViewBase m_vbClearMark;

		private ViewBase m_vbNew;

		private CmnNewItem m_CmnNewItem;

		/// <summary>
		/// Received-mark views, one per reward icon at the same index.
		/// </summary>
		private List<ViewBase> m_vbRewardCompList;

		public BaseMenuBtnParts BtnBattleArea
		{
			get
			{
				return this.m_btnBattleArea;
			}
		}

		public NetBattleGetStage.AreaData areaData
		{
			get;
			set;
		}

		public int StageIdx
		{
			get;
			set;
		}

		public string StageName
		{
			get;
			set;
		}

		public string LockMsg
		{
			get;
			set;
		}

		public bool FlagUnlocked
		{
			get;
			set;
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.m_animInOutAbs = layout.Root;
			this.m_animInOutAbs.StartAllAnimDefault();
			this.m_vbCtrl = layout.FindViewById("btn");
			this.m_vbClearMark = layout.FindViewById("clear");
			this.m_vbNew = layout.FindViewById("new");
			this.m_vbRewardCompList = new List<ViewBase>();
			for (int i = 0; i < this.m_loadimgRewardList.Count; i++)
			{
				// Each reward icon's parent must be an AbsoluteLayout holding an ic_reword_comp
				// view; that view becomes the icon's received mark.
				ViewBase viewBase = this.layoutRuntime.FindViewBase(this.m_loadimgRewardList[i].rectTransform);
				AbsoluteLayout absoluteLayout = viewBase.Parent as AbsoluteLayout;
				viewBase = absoluteLayout.FindViewById("ic_reword_comp");
				this.m_vbRewardCompList.Add(viewBase);
			}
			StringBuilder stringBuilder = new StringBuilder("btn_stg_base_{0:D2}".Length + 8);
			this.m_bgUVs = new List<Rect>();
			for (int j = 0; j < 10; j++)
			{
				stringBuilder.Clear();
				stringBuilder.AppendFormat("btn_stg_base_{0:D2}", j + 1);
				TexUVData UVData = uvMan.GetUVData(stringBuilder.ToString());
				if (UVData != null)
				{
					this.m_bgUVs.Add(LayoutUGUIUtility.MakeUnityUVRect(UVData));
				}
				else
				{
					// A zero rect keeps the list at ten entries when a texture entry is missing.
					this.m_bgUVs.Add(new Rect(0f, 0f, 0f, 0f));
				}
			}
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			// The control view stays hidden until CallEnableView.
			this.m_vbCtrl.enabled = false;
			// Waits for the prefab load to finish so that m_CmnNewItem is set before it is
			// parented below.
			yield return base.StartCoroutine(base.Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem, delegate(GameObject loadObj)
			{
				this.m_CmnNewItem = loadObj.GetComponent<CmnNewItem>();
			}, true));
			RectTransform parentRt = this.layoutRuntime.FindRectTransform(this.m_vbNew);
			DyUtility.SetParent(parentRt, this.m_vbNew as AbsoluteLayout, this.m_CmnNewItem.transform, false);
			this.SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			if (null != this.m_CmnNewItem)
			{
				// Waits for the free to complete before dropping the reference; if no prefab was
				// loaded, nothing is freed.
				yield return base.StartCoroutine(base.Co_FreePrefab(UIAssetManager.Type.CmnNewItem, this.m_CmnNewItem.gameObject));
				this.m_CmnNewItem = null;
			}
			this.SubRefreshCount();
			yield break;
		}

		public void UpdateDisplay()
		{
			if (null != this.BtnBattleArea)
			{
				this.BtnBattleArea.SetEnableTouch(this.FlagUnlocked);
				if (this.FlagUnlocked)
				{
					this.BtnBattleArea.ForceOffIdle();
				}
				else
				{
					this.BtnBattleArea.SetImpossibleTouch();
				}
			}
			if (null != this.m_txtStageName)
			{
				this.m_txtStageName.text = this.StageName;
			}
			if (null != this.m_imgBG && this.m_bgUVs != null)
			{
				this.m_imgBG.uvRect = this.m_bgUVs[this.StageIdx];
			}
			if (null != this.m_txtLock)
			{
				this.m_txtLock.text = this.LockMsg;
			}
			if (this.m_vbClearMark != null)
			{
				// areaData must be set before this is called, since both marks and the reward
				// slots read it.
				this.m_vbClearMark.enabled = this.areaData.isCleared;
			}
			if (this.m_vbNew != null)
			{
				this.m_vbNew.enabled = this.areaData.isNew;
			}
			if (this.m_loadimgRewardList != null && this.m_numRewardList != null)
			{
				// Every slot is emptied first, so slots this area does not use stay hidden when
				// the row is updated again with fewer rewards.
				for (int i = 0; i < this.m_loadimgRewardList.Count; i++)
				{
					this.m_loadimgRewardList[i].RemoveImage();
					this.m_loadimgRewardList[i].isVisible = false;
				}
				for (int i = 0; i < this.m_vbRewardCompList.Count; i++)
				{
					this.m_vbRewardCompList[i].enabled = false;
				}
				for (int i = 0; i < this.m_numRewardList.Count; i++)
				{
					this.m_numRewardList[i].SetEnable(false);
				}
				// The first slot is k(k-1)/2, where k is min(3, rewardCount): one reward starts at
				// slot 0, two at slot 1, three or more at slot 3. Example: 2 rewards fill slots 1
				// and 2, and 4 rewards fill slots 3 to 6.
				int num = 0;
				int num2 = 0;
				for (int i = 0; i < Mathf.Min(3, this.areaData.rewardCount); i++)
				{
					num += num2;
					num2++;
				}
				for (int i = 0; i < this.areaData.rewardCount; i++)
				{
					int num3 = num + i;
					// A reward whose slot falls past the end of any of the three lists is skipped.
					if (num3 < this.m_vbRewardCompList.Count && num3 < this.m_loadimgRewardList.Count && num3 < this.m_numRewardList.Count)
					{
						NetBattleGetStage.RewardData rewardData = this.areaData.GetRewardData(i);
						this.m_vbRewardCompList[num3].enabled = rewardData.isRecieved;
						this.m_loadimgRewardList[num3].isVisible = true;
						this.m_loadimgRewardList[num3].SetItemImage(rewardData.itemID, 1);
						// The count digits appear only for stacks larger than one.
						if (1 < rewardData.numItem)
						{
							this.m_numRewardList[num3].SetEnable(true);
							this.m_numRewardList[num3].SetNumber(rewardData.numItem, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// StageMenuView calls this one frame after UpdateDisplay to show the row's control view.
		/// </summary>
		public void CallEnableView()
		{
			this.m_vbCtrl.enabled = true;
		}
	}
}
