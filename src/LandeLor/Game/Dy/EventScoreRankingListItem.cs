/*
 * Shows one row of a score ranking list in one of two forms, the player's own row or another
 * user's row, each with its own texts, medal and class icons. InitializeFromLayout looks up every
 * switchable view by ex id once and builds two alternating background UVs. UpdateDisplay reads
 * userData, isOwn, isViewRankNo, isViewRankGrp and index, so these must be set before it runs. It
 * fills only the form matching isOwn and plays a sibling animation that switches between the
 * forms. The parents of both name views are hidden by init, Restart and Clear, and shown again at
 * the end of UpdateDisplay.
 */
namespace LandeLor.Game.Dy
{
	public class EventScoreRankingListItem : UIObject
	{
		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx m_imgPlayerBase;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtPlayerScorePoint;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtPlayerNameAtRank;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtPlayerName;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtPlayerRankNo;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtPlayerRankGrp;

		[UnityEngine.SerializeField]
		private LoadImageIcon m_ldimgPlayerMedal;

		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx m_imgUsrBase;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtUsrScorePoint;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtUsrNameAtRank;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtUsrName;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtUsrRankNo;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtUsrRankGrp;

		[UnityEngine.SerializeField]
		private LoadImageIcon m_ldimgUserMedal;

		[UnityEngine.SerializeField]
		private LoadImageIcon m_ldimgPlayerClass;

		[UnityEngine.SerializeField]
		private LoadImageIcon m_ldimgUserClass;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<EventScoreRankingListItemBtnParts> m_btnList;

		/// <summary>
		/// Built from "list_ranking_score_other_01" and "_02" and used only for the other-user
		/// background, chosen by index parity.
		/// </summary>
		private UnityEngine.Rect[] m_otherBGTexUVs;

		private LanbeTix.Gfx.AbsoluteLayout m_animSwitchAbs;

		/// <summary>
		/// True fills the player form and hides the buttons; false fills the other-user form.
		/// </summary>
		[UnityEngine.HideInInspector]
		public bool isOwn;

		/// <summary>
		/// True shows the name-with-rank view and the rank number; false shows the plain name view
		/// instead.
		/// </summary>
		[UnityEngine.HideInInspector]
		public bool isViewRankNo;

		/// <summary>
		/// Switches the rank group text view on or off in whichever form is filled.
		/// </summary>
		[UnityEngine.HideInInspector]
		public bool isViewRankGrp;

		/// <summary>
		/// Only its parity is used, to pick the other-user background.
		/// </summary>
		[UnityEngine.HideInInspector]
		public int index;

		/// <summary>
		/// Init, Restart, Clear and UpdateDisplay use this view's Parent, and that of
		/// m_vbUserTxtName, without null checks, so both lookups must succeed.
		/// </summary>
		private LanbeTix.Gfx.ViewBase m_vbPlayerTxtName;

		private LanbeTix.Gfx.ViewBase m_vbPlayerTxtNameRank;

		private LanbeTix.Gfx.ViewBase m_vbPlayerTxtRankNo;

		private LanbeTix.Gfx.ViewBase m_vbPlayerTxtRankGrp;

		private LanbeTix.Gfx.ViewBase m_vbPlayerImgMedal;

		private LanbeTix.Gfx.ViewBase m_vbUserTxtName;

		private LanbeTix.Gfx.ViewBase m_vbUserTxtNameRank;

		private LanbeTix.Gfx.ViewBase m_vbUserTxtRankNo;

		private LanbeTix.Gfx.ViewBase m_vbUserTxtRankGrp;

		private LanbeTix.Gfx.ViewBase m_vbUserImgMedal;

		private LanbeTix.Gfx.ViewBase m_vbPlayerImgClass;

		private LanbeTix.Gfx.ViewBase m_vbUserImgClass;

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
		/// Unlike the getters beside it, this also checks that the MessageManager instance exists.
		/// For example, rank 12 fills "rank_number" with 12, while rank 0 uses "rank_out_range".
		/// With no userData, no instance or no "common" bank, the result is empty.
		/// </summary>
		public string rankText
		{
			get
			{
				string result = string.Empty;
				if (this.userData != null)
				{
					if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance != null && LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("common"))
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
				}
				return result;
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

		public EventScoreRankingListItem()
		{
		}

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// StartAllAnimDefault is called on this below, so the lookup must find an
			// AbsoluteLayout.
			this.m_animInOutAbs = (layout.FindViewByExId("roottbl_list_ranking_score_layout_root") as LanbeTix.Gfx.AbsoluteLayout);
			this.m_animSwitchAbs = (layout.FindViewByExId("roottbl_list_ranking_score_player") as LanbeTix.Gfx.AbsoluteLayout);
			// The "txt_name_friend" view is the plain name shown when the rank number is off, and
			// the "txt_name" view is the one shown alongside the rank.
			this.m_vbPlayerTxtName = layout.FindViewByExId("sw_list_ranking_score_player_txt_name_friend");
			this.m_vbPlayerTxtNameRank = layout.FindViewByExId("sw_list_ranking_score_player_txt_name");
			this.m_vbPlayerTxtRankNo = layout.FindViewByExId("sw_list_ranking_score_player_txt_rank");
			// The rank group text sits under "_class", while the class icon view is "_class_tc".
			this.m_vbPlayerTxtRankGrp = layout.FindViewByExId("sw_list_ranking_score_player_class");
			this.m_vbPlayerImgMedal = layout.FindViewByExId("sw_list_ranking_score_player_medal_tc");
			this.m_vbUserTxtName = layout.FindViewByExId("sw_list_ranking_score_other_txt_name_friend");
			this.m_vbUserTxtNameRank = layout.FindViewByExId("sw_list_ranking_score_other_txt_name");
			this.m_vbUserTxtRankNo = layout.FindViewByExId("sw_list_ranking_score_other_txt_rank");
			this.m_vbUserTxtRankGrp = layout.FindViewByExId("sw_list_ranking_score_other_class");
			this.m_vbUserImgMedal = layout.FindViewByExId("sw_list_ranking_score_other_medal_tc");
			this.m_vbPlayerImgClass = layout.FindViewByExId("sw_list_ranking_score_player_class_tc");
			this.m_vbUserImgClass = layout.FindViewByExId("sw_list_ranking_score_other_class_tc");
			this.m_otherBGTexUVs = new UnityEngine.Rect[2];
			for (int i = 0; i < this.m_otherBGTexUVs.Length; i++)
			{
				// D2 pads to two digits: i 0 gives "..._01" and i 1 gives "..._02".
				LanbeTix.Gfx.TexUVData uVData = uvMan.GetUVData(string.Format("list_ranking_score_other_{0:D2}", i + 1));
				this.m_otherBGTexUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uVData);
			}
			this.m_animInOutAbs.StartAllAnimDefault();
			// Both name-view parents stay hidden until UpdateDisplay enables them at its end.
			this.m_vbPlayerTxtName.Parent.enabled = false;
			this.m_vbUserTxtName.Parent.enabled = false;
			return true;
		}

		public override void Restart()
		{
			// Hides the same parents as init, without touching loaded images.
			this.m_vbPlayerTxtName.Parent.enabled = false;
			this.m_vbUserTxtName.Parent.enabled = false;
		}

		public override void Clear()
		{
			// Images are removed only where an icon reference is set, but all four icon views are
			// disabled regardless.
			if (null != this.m_ldimgUserMedal)
			{
				this.m_ldimgUserMedal.RemoveImage();
			}
			if (null != this.m_ldimgPlayerMedal)
			{
				this.m_ldimgPlayerMedal.RemoveImage();
			}
			this.m_vbUserImgMedal.enabled = false;
			this.m_vbPlayerImgMedal.enabled = false;
			if (null != this.m_ldimgPlayerClass)
			{
				this.m_ldimgPlayerClass.RemoveImage();
			}
			if (null != this.m_ldimgUserClass)
			{
				this.m_ldimgUserClass.RemoveImage();
			}
			this.m_vbPlayerImgClass.enabled = false;
			this.m_vbUserImgClass.enabled = false;
			this.m_vbPlayerTxtName.Parent.enabled = false;
			this.m_vbUserTxtName.Parent.enabled = false;
		}

		public void CallEnableView()
		{
		}

		public void UpdateDisplay()
		{
			if (null != this.m_btnList)
			{
				// Buttons are hidden on the player's own row and shown on every other row.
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
			if (null != this.m_animSwitchAbs)
			{
				// 1 shows the player form and 0 the other-user form.
				int num = (!this.isOwn) ? 0 : 1;
				this.m_animSwitchAbs.StartSiblingAnimGoStop(num, num);
			}
			// Only the form matching isOwn is updated; the other form keeps whatever it held
			// before.
			if (this.isOwn)
			{
				if (this.m_vbPlayerTxtName != null)
				{
					// isViewRankNo true shows the name-with-rank and rank number views and hides
					// the plain name; false does the reverse.
					this.m_vbPlayerTxtName.enabled = !this.isViewRankNo;
				}
				if (this.m_vbPlayerTxtNameRank != null)
				{
					this.m_vbPlayerTxtNameRank.enabled = this.isViewRankNo;
				}
				if (this.m_vbPlayerTxtRankNo != null)
				{
					this.m_vbPlayerTxtRankNo.enabled = this.isViewRankNo;
				}
				if (this.m_vbPlayerTxtRankGrp != null)
				{
					this.m_vbPlayerTxtRankGrp.enabled = this.isViewRankGrp;
				}
				if (null != this.m_txtPlayerName)
				{
					// Both name texts get the same name, so whichever view is visible shows it.
					this.m_txtPlayerName.text = this.userName;
				}
				if (null != this.m_txtPlayerNameAtRank)
				{
					this.m_txtPlayerNameAtRank.text = this.userName;
				}
				if (null != this.m_txtPlayerRankNo)
				{
					this.m_txtPlayerRankNo.text = this.rankText;
				}
				if (null != this.m_txtPlayerScorePoint)
				{
					this.m_txtPlayerScorePoint.text = this.pointText;
				}
				if (null != this.m_txtPlayerRankGrp)
				{
					// This reads userData directly rather than through a getter, so userData must
					// be set when this text exists.
					this.m_txtPlayerRankGrp.text = this.userData.rankingGroupName;
				}
				// A titleID of 0 or below, including -1 when there is no userData, hides the
				// medal.
				if (0 < this.titleID)
				{
					this.m_vbPlayerImgMedal.enabled = true;
					this.m_ldimgPlayerMedal.SetTitleImage(this.titleID, LandeLor.Game.Common.TextureLoader.PachType.S);
				}
				else
				{
					this.m_vbPlayerImgMedal.enabled = false;
				}
				if (0 < this.classID)
				{
					this.m_vbPlayerImgClass.enabled = true;
					this.m_ldimgPlayerClass.SetPvpClassImage(this.classID, LandeLor.Game.Common.TextureLoader.PachType.S);
				}
				else
				{
					this.m_vbPlayerImgClass.enabled = false;
				}
			}
			else
			{
				if (this.m_vbUserTxtName != null)
				{
					this.m_vbUserTxtName.enabled = !this.isViewRankNo;
				}
				if (this.m_vbUserTxtNameRank != null)
				{
					this.m_vbUserTxtNameRank.enabled = this.isViewRankNo;
				}
				if (this.m_vbUserTxtRankNo != null)
				{
					this.m_vbUserTxtRankNo.enabled = this.isViewRankNo;
				}
				if (this.m_vbUserTxtRankGrp != null)
				{
					this.m_vbUserTxtRankGrp.enabled = this.isViewRankGrp;
				}
				if (null != this.m_txtUsrName)
				{
					this.m_txtUsrName.text = this.userName;
				}
				if (null != this.m_txtUsrNameAtRank)
				{
					this.m_txtUsrNameAtRank.text = this.userName;
				}
				if (null != this.m_txtUsrRankNo)
				{
					this.m_txtUsrRankNo.text = this.rankText;
				}
				if (null != this.m_txtUsrScorePoint)
				{
					this.m_txtUsrScorePoint.text = this.pointText;
				}
				if (null != this.m_txtUsrRankGrp)
				{
					this.m_txtUsrRankGrp.text = this.userData.rankingGroupName;
				}
				// Other-user rows only: index 4 takes entry 0 ("_01") and index 7 takes entry 1
				// ("_02"). The player form's background is not changed here.
				this.m_imgUsrBase.uvRect = this.m_otherBGTexUVs[this.index % 2];
				if (0 < this.titleID)
				{
					this.m_vbUserImgMedal.enabled = true;
					this.m_ldimgUserMedal.SetTitleImage(this.titleID, LandeLor.Game.Common.TextureLoader.PachType.S);
				}
				else
				{
					this.m_vbUserImgMedal.enabled = false;
				}
				if (0 < this.classID)
				{
					this.m_vbUserImgClass.enabled = true;
					this.m_ldimgUserClass.SetPvpClassImage(this.classID, LandeLor.Game.Common.TextureLoader.PachType.S);
				}
				else
				{
					this.m_vbUserImgClass.enabled = false;
				}
			}
			// Re-shows the name-view parents hidden by init, Restart or Clear, after the row is
			// filled.
			this.m_vbPlayerTxtName.Parent.enabled = true;
			this.m_vbUserTxtName.Parent.enabled = true;
		}

		public void OnClick_Team()
		{
			// -1 means no userData, so no team view is opened.
			if (this.userID == -1)
			{
				return;
			}
			TeamShowWindow.config.userID = this.userID;
			TeamShowWindow.config.nickname = this.userName;
			TransitionRoot.ChangeChildOverTransition(LandeLor.Game.Common.UIAssetManager.Type.FormationEditTeamShow, null, true);
		}
	}
}
