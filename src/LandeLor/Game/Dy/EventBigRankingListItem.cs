/*
 * Shows one row of an event ranking list built from a NetEventRankingUserData. Every shown value
 * comes through a getter that falls back to -1 or an empty string when userData is null. Medal and
 * class views exist twice: entry 0 under the "player" view and entry 1 under "other". isOwn picks
 * which entry is shown, and the parity of index picks one of two background UVs. UpdateDisplay
 * reads userData, isOwn and index, fills the row and enables the layout root; Restart and Clear
 * disable the root again. The row's team button calls OnClick_Team.
 */
namespace LandeLor.Game.Dy
{
	public class EventBigRankingListItem : UIObject
	{
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_uiUserNames;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_uiPoints;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_uiRanks;

		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx m_uiOtherBG;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<LoadImageIcon> m_ldimgMedals;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<LoadImageIcon> m_ldimgClasses;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<EventBigRankingListItemBtnParts> m_btnList;

		/// <summary>
		/// Used with AppendFormat and an argument of 1 or 2 to name the two background UV entries.
		/// </summary>
		[UnityEngine.SerializeField]
		private string m_otherBGTexFormat = string.Empty;

		/// <summary>
		/// Two rects; entry 0 serves even rows and entry 1 serves odd rows.
		/// </summary>
		private UnityEngine.Rect[] m_otherBGTexUVs;

		private LanbeTix.Gfx.AbsoluteLayout m_animSwitchAbs;

		/// <summary>
		/// Entry 0 comes from "player" and entry 1 from "other". Clear and UpdateDisplay pair these
		/// lists by position with m_ldimgMedals and m_ldimgClasses, so those lists must follow the
		/// same order.
		/// </summary>
		private System.Collections.Generic.List<LanbeTix.Gfx.ViewBase> m_vbMedals;

		private System.Collections.Generic.List<LanbeTix.Gfx.ViewBase> m_vbClasses;

		/// <summary>
		/// When true, the row uses the player variant and hides its buttons.
		/// </summary>
		public bool isOwn;

		public int index;

		public LandeLor.Net.NetEventRankingUserData userData
		{
			get;
			set;
		}

		public int userID
		{
			get
			{
				if (this.userData != null)
				{
					return this.userData.userID;
				}
				return -1;
			}
		}

		public string userName
		{
			get
			{
				if (this.userData != null)
				{
					return this.userData.userName;
				}
				return string.Empty;
			}
		}
		/// <summary>
		/// A positive rank is formatted into the "rank_number" message; for example, rank 3 fills
		/// its placeholder with 3. A rank of zero or below uses "rank_out_range". Without userData
		/// or the "common" bank, the result is empty.
		/// </summary>
		public string rankText
		{
			get
			{
				if (this.userData != null)
				{
					string result = string.Empty;
					if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("common"))
					{
						if (0 < this.userData.rank)
						{
							result = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "rank_number");
							result = string.Format(result, this.userData.rank);
						}
						else
						{
							result = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "rank_out_range");
						}
					}
					return result;
				}
				return string.Empty;
			}
		}
		public string pointText
		{
			get
			{
				if (this.userData != null)
				{
					return this.userData.score.ToString();
				}
				return string.Empty;
			}
		}
		public int titleID
		{
			get
			{
				if (this.userData != null)
				{
					return this.userData.titleID;
				}
				return -1;
			}
		}
		public int classID
		{
			get
			{
				if (this.userData != null)
				{
					return this.userData.classID;
				}
				return -1;
			}
		}

		public EventBigRankingListItem()
		{
		}

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.m_animSwitchAbs = (layout.FindViewById("player") as LanbeTix.Gfx.AbsoluteLayout);
			// The builder is cleared and reused for both names; its capacity is only a starting
			// size.
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(this.m_otherBGTexFormat.Length + 8);
			this.m_otherBGTexUVs = new UnityEngine.Rect[2];
			for (int i = 0; i < this.m_otherBGTexUVs.Length; i++)
			{
				LanbeTix.StringExtension.Clear(stringBuilder);
				// i + 1 means the two names are built with 1 and 2, while the array is indexed 0
				// and 1.
				stringBuilder.AppendFormat(this.m_otherBGTexFormat, i + 1);
				LanbeTix.Gfx.TexUVData uVData = uvMan.GetUVData(stringBuilder.ToString());
				this.m_otherBGTexUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uVData);
			}
			this.m_vbMedals = new System.Collections.Generic.List<LanbeTix.Gfx.ViewBase>();
			// Both "player" and "other" must be AbsoluteLayouts, because the lookups below call
			// into them directly.
			LanbeTix.Gfx.AbsoluteLayout absoluteLayout = layout.FindViewById("player") as LanbeTix.Gfx.AbsoluteLayout;
			this.m_vbMedals.Add(absoluteLayout.FindViewById("medal_tc"));
			absoluteLayout = (layout.FindViewById("other") as LanbeTix.Gfx.AbsoluteLayout);
			this.m_vbMedals.Add(absoluteLayout.FindViewById("medal_tc"));
			this.m_vbClasses = new System.Collections.Generic.List<LanbeTix.Gfx.ViewBase>();
			LanbeTix.Gfx.AbsoluteLayout absoluteLayout2 = layout.FindViewById("player") as LanbeTix.Gfx.AbsoluteLayout;
			this.m_vbClasses.Add(absoluteLayout2.FindViewById("class_tc"));
			absoluteLayout2 = (layout.FindViewById("other") as LanbeTix.Gfx.AbsoluteLayout);
			this.m_vbClasses.Add(absoluteLayout2.FindViewById("class_tc"));
			return true;
		}

		public override void Restart()
		{
			// Only hides the row; loaded images are left in place.
			this.m_layoutRuntime.Layout.Root.enabled = false;
		}

		public override void Clear()
		{
			// m_vbMedals holds two entries and is indexed at the same positions, so m_ldimgMedals
			// must have at most two entries.
			for (int i = 0; i < this.m_ldimgMedals.Count; i++)
			{
				this.m_ldimgMedals[i].RemoveImage();
				this.m_vbMedals[i].enabled = false;
			}
			if (null != this.m_ldimgClasses)
			{
				for (int j = 0; j < this.m_ldimgClasses.Count; j++)
				{
					this.m_ldimgClasses[j].RemoveImage();
					this.m_vbClasses[j].enabled = false;
				}
			}
			this.m_layoutRuntime.Layout.Root.enabled = false;
		}

		public void UpdateDisplay()
		{
			if (null != this.m_btnList)
			{
				// Buttons appear only on other users' rows and are hidden on the player's own row.
				bool flag = true;
				for (int i = 0; i < this.m_btnList.Count; i++)
				{
					if (this.isOwn)
					{
						flag = false;
					}
					else
					{
						flag = true;
					}
					this.m_btnList[i].SetVisible(flag);
				}
			}
			if (null != this.m_uiUserNames)
			{
				for (int j = 0; j < this.m_uiUserNames.Count; j++)
				{
					this.m_uiUserNames[j].text = this.userName;
				}
			}
			if (null != this.m_uiPoints)
			{
				for (int k = 0; k < this.m_uiPoints.Count; k++)
				{
					this.m_uiPoints[k].text = this.pointText;
				}
			}
			if (null != this.m_uiRanks)
			{
				for (int l = 0; l < this.m_uiRanks.Count; l++)
				{
					this.m_uiRanks[l].text = this.rankText;
				}
			}
			if (null != this.m_uiOtherBG)
			{
				// Alternates backgrounds by row: indices 0, 2, 4 take entry 0, and 1, 3, 5 take
				// entry 1.
				this.m_uiOtherBG.uvRect = this.m_otherBGTexUVs[this.index % 2];
			}
			// A titleID of 0 or below, including -1 when there is no userData, hides both medals.
			// Otherwise only the variant for isOwn is shown and loaded; for example, isOwn true
			// enables view 0 and disables view 1.
			if (0 < this.titleID)
			{
				this.m_vbMedals[(this.isOwn) ? 0 : 1].enabled = true;
				this.m_ldimgMedals[(this.isOwn) ? 0 : 1].SetTitleImage(this.titleID, LandeLor.Game.Common.TextureLoader.PachType.S);
				this.m_vbMedals[(!this.isOwn) ? 0 : 1].enabled = false;
			}
			else
			{
				this.m_vbMedals[0].enabled = false;
				this.m_vbMedals[1].enabled = false;
			}
			// Same rule as medals, applied to the class icon.
			if (0 < this.classID)
			{
				this.m_vbClasses[(this.isOwn) ? 0 : 1].enabled = true;
				this.m_ldimgClasses[(this.isOwn) ? 0 : 1].SetPvpClassImage(this.classID, LandeLor.Game.Common.TextureLoader.PachType.S);
				this.m_vbClasses[(!this.isOwn) ? 0 : 1].enabled = false;
			}
			else
			{
				this.m_vbClasses[0].enabled = false;
				this.m_vbClasses[1].enabled = false;
			}
			if (null != this.m_animSwitchAbs)
			{
				// Sibling animation 1 is used for the player's own row and 0 for others, passed as
				// both arguments.
				int num = (!this.isOwn) ? 0 : 1;
				this.m_animSwitchAbs.StartSiblingAnimGoStop(num, num);
			}
			// The root is enabled only after every text and icon has been set.
			this.m_layoutRuntime.Layout.Root.enabled = true;
		}

		public void OnClick_Team()
		{
			// -1 means no userData, so there is no user to show.
			if (this.userID == -1)
			{
				return;
			}
			// The static config is filled before the transition call that opens
			// FormationEditTeamShow.
			TeamShowWindow.config.userID = this.userID;
			TeamShowWindow.config.nickname = this.userName;
			TransitionRoot.ChangeChildOverTransition(LandeLor.Game.Common.UIAssetManager.Type.FormationEditTeamShow, null, true);
		}
	}
}
