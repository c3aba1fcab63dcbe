/*
 * Lays out the stage-group selection screen, with one button per area layout. InitializeFromLayout
 * gathers up to ten area layouts, each area's open-effect layout and the matching button UV rects,
 * and takes the StageGrpMenu on the same object as its data source. Co_Restart reads that menu's
 * stage list, new-unlock flags and event points to set each button's lock state, image and lock
 * message. Co_UnlockNewStage then plays the open effect once on the flagged areas. The image,
 * effect, lock-text, UV and open-effect lists are indexed by button position and must be at least
 * as long as m_Btns.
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
	public class StageGrpMenuView : BaseMenuView
	{
		[SerializeField]
		private List<BaseMenuBtnParts> m_Btns;

		[SerializeField]
		private List<Text> m_txtLockMsgList;

		[SerializeField]
		private List<RawImageEx> m_imgBtnList;

		[SerializeField]
		private List<RawImageEx> m_imgBtnEffectList;

		private StageGrpMenu m_masterMenu;

		private AbsoluteLayout m_absLytRoot;

		private AbsoluteLayout m_absLytControl;

		private List<AbsoluteLayout> m_absStageRootList;

		private List<AbsoluteLayout> m_absLytStageOpenAnimList;

		private List<Rect> m_uvBtnList;

		private long m_netServerTime = -1L;

		/// <summary>
		/// Not set in this class; Co_Restart formats it with the required event points as argument
		/// 0.
		/// </summary>
		public string strLockEP
		{
			get;
			set;
		}

		/// <summary>
		/// Shown instead of strLockEP when the player already has enough event points but the area
		/// is still locked.
		/// </summary>
		public string strLockPreArea
		{
			get;
			set;
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.m_absLytRoot = (layout.FindViewByExId("root_1_stg_area_layout_root") as AbsoluteLayout);
			this.m_absLytRoot.StartAllAnimDefault();
			this.m_absLytControl = (layout.FindViewByExId("root_1_stg_area_area_01") as AbsoluteLayout);
			this.m_absStageRootList = new List<AbsoluteLayout>();
			this.m_absLytStageOpenAnimList = new List<AbsoluteLayout>();
			// Area ids are two-digit and 1-based, and the scan stops at the first missing area.
			for (int i = 0; i < 10; i++)
			{
				string exId = string.Format("root_1_stg_area_area_{0:D2}", i + 1);
				AbsoluteLayout absoluteLayout = layout.FindViewByExId(exId) as AbsoluteLayout;
				if (absoluteLayout == null)
				{
					break;
				}
				this.m_absStageRootList.Add(absoluteLayout);
				// Each area adds one entry to both lists, which keeps their indices aligned.
				this.m_absLytStageOpenAnimList.Add(absoluteLayout.FindViewByExId("sw_stg_area_open") as AbsoluteLayout);
			}
			StringBuilder stringBuilder = new StringBuilder("btn_area_base_{0:D2}".Length + 8);
			this.m_uvBtnList = new List<Rect>();
			for (int j = 0; j < this.m_absStageRootList.Count; j++)
			{
				stringBuilder.Clear();
				stringBuilder.AppendFormat("btn_area_base_{0:D2}", j + 1);
				TexUVData UVData = uvMan.GetUVData(stringBuilder.ToString());
				if (UVData != null)
				{
					this.m_uvBtnList.Add(LayoutUGUIUtility.MakeUnityUVRect(UVData));
				}
				else
				{
					// A zero rect keeps m_uvBtnList aligned with the area list when a texture
					// entry is missing.
					this.m_uvBtnList.Add(new Rect(0f, 0f, 0f, 0f));
				}
			}
			this.m_masterMenu = base.GetComponent<StageGrpMenu>();
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			int idx = 0;
			while (idx < this.m_Btns.Count)
			{
				int unlockEP = -1;
				bool bUnlock = false;
				this.m_Btns[idx].BtnIndex = idx;
				// Buttons past the end of the stage list stay locked with the open effect off and
				// unlockEP at -1, so their lock text is left as it was.
				if (idx < this.m_masterMenu.ListStage.Count)
				{
					this.m_absLytStageOpenAnimList[idx].enabled = this.m_masterMenu.ListNewUnlock[idx];
					// Lock state comes from the first area of the Normal difficulty of each stage
					// group.
					List<NetBattleGetStage.AreaData> areaList = this.m_masterMenu.ListStage[idx].diffStageDic[DyConst.DifficultyType.Normal].areaList;
					bUnlock = areaList[0].isUnlocked;
					unlockEP = areaList[0].unlockEP;
				}
				else
				{
					this.m_absLytStageOpenAnimList[idx].enabled = false;
				}
				this.m_imgBtnList[idx].uvRect = this.m_uvBtnList[idx];
				this.m_imgBtnEffectList[idx].uvRect = this.m_uvBtnList[idx];
				this.m_Btns[idx].SetEnableTouch(bUnlock);
				if (bUnlock)
				{
					this.m_Btns[idx].ForceOffIdle();
				}
				else
				{
					this.m_Btns[idx].SetImpossibleTouch();
					// Example: unlockEP 500 with 300 event points shows strLockEP formatted with
					// 500, while 600 points shows strLockPreArea. A negative unlockEP leaves the
					// text unchanged.
					if (unlockEP >= 0)
					{
						this.m_txtLockMsgList[idx].text = ((this.m_masterMenu.EventPoint >= unlockEP) ? this.strLockPreArea : string.Format(this.strLockEP, unlockEP));
					}
				}
				idx++;
			}
			yield return null;
			this.SubRefreshCount();
			yield break;
		}

		protected override IEnumerator Co_AppearMain()
		{
			this.AddTransitionCount();
			if (this.m_absLytRoot != null)
			{
				this.m_absLytRoot.StartAllAnimIn();
				int idx = 0;
				// Returns each button's open effect to its default animation state on appear.
				while (idx < this.m_Btns.Count)
				{
					this.m_absLytStageOpenAnimList[idx].StartAllAnimDefault();
					idx++;
				}
				yield return null;
				while (this.m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}
			this.SubTransitionCount();
			yield break;
		}

		protected override IEnumerator Co_LeaveMain()
		{
			this.AddTransitionCount();
			if (this.m_absLytRoot != null)
			{
				this.m_absLytRoot.StartAllAnimOut();
				yield return null;
				while (this.m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}
			this.SubTransitionCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			yield return null;
			this.SubRefreshCount();
			yield break;
		}

		protected override IEnumerator Co_Show()
		{
			this.AddTransitionCount();
			this.m_absLytRoot.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			while (this.m_absLytControl.IsPlaying())
			{
				yield return null;
			}
			this.SubTransitionCount();
			yield break;
		}

		protected override IEnumerator Co_Hide()
		{
			this.AddTransitionCount();
			this.m_absLytRoot.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
			while (this.m_absLytControl.IsPlaying())
			{
				yield return null;
			}
			this.SubTransitionCount();
			yield break;
		}

		public IEnumerator Co_UnlockNewStage()
		{
			for (int i = 0; i < this.m_Btns.Count; i++)
			{
				// Starts the effect on every area, including disabled ones; only enabled ones
				// count below.
				this.m_absLytStageOpenAnimList[i].StartAllAnimGoStop("go_in", "st_out");
			}
			yield return null;
			bool bPlaySe = false;
			// The unlock sound plays once if at least one area has its effect enabled, and only
			// when the menu and its sound setting exist.
			for (int i = 0; i < this.m_Btns.Count; i++)
			{
				if (this.m_absLytStageOpenAnimList[i].enabled)
				{
					bPlaySe = true;
					break;
				}
			}
			if (bPlaySe && null != this.m_masterMenu && null != this.m_masterMenu.SoundSetting)
			{
				OpenEventSoundSetting.Data sd = this.m_masterMenu.SoundSetting.GetSoundSetting("Se_UnlockStage");
				if (sd != null)
				{
					OpenEventSoundSetting.PlaySimple(this.m_masterMenu.SoundSetting, sd);
				}
			}
			bool bWaitEnd = false;
			// Each pass scans the enabled effects. At the first one whose first child is still
			// playing, it yields a frame and restarts the scan, so the loop ends only after a full
			// pass finds none playing.
			do
			{
				bWaitEnd = true;
				for (int i = 0; i < this.m_Btns.Count; i++)
				{
					if (this.m_absLytStageOpenAnimList[i].enabled && this.m_absLytStageOpenAnimList[i][0].IsPlaying())
					{
						bWaitEnd = false;
						yield return null;
						break;
					}
				}
			}
			while (!bWaitEnd);
			// All effects are switched off afterwards; Co_Restart turns them back on from
			// ListNewUnlock.
			for (int i = 0; i < this.m_Btns.Count; i++)
			{
				this.m_absLytStageOpenAnimList[i].enabled = false;
			}
			yield break;
		}
	}
}
