/*
 * Fills one row of a friend ranking list from a NetPvpRankingUserData. The owner sets userData,
 * index and isOwn and then calls UpdateDisplay. UpdateDisplay writes the same name, wins, rate and
 * rank text to every bound Text, loads the class and title icons, and picks one of two alternating
 * background UVs. Those UVs are built in InitializeFromLayout, which must run before
 * UpdateDisplay. A team button of type PvpFriendRankingListItemBtnParts calls OnClick_Team to open
 * the player's team view.
 */
namespace LandeLor.Game.Dy.Pvp
{
	public class PvpFriendRankingListItem : UIObject {
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_txtNames;
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_txtWins;
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_txtRates;
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_txtRank;
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<LoadImageIcon> m_uiClassImageList;
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<LoadImageIcon> m_uiTitleImageList;
		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx m_uiOtherBG;
		[UnityEngine.SerializeField]
		private string m_otherBGTexFormat = string.Empty;
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<PvpFriendRankingListItemBtnParts> m_btnList;
		/// <summary>
		/// Two UV rectangles, one for even rows and one for odd rows, filled in
		/// InitializeFromLayout.
		/// </summary>
		private UnityEngine.Rect[] m_otherBGTexUVs;
		private LanbeTix.Gfx.AbsoluteLayout m_animSwitchAbs;
		/// <summary>
		/// Set by the list owner before UpdateDisplay; true marks the local player's row, which
		/// hides its buttons and switches its animation.
		/// </summary>
		public bool isOwn;
		/// <summary>
		/// Row position in the list; only its parity is used here, to pick the background.
		/// </summary>
		public int index;

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			this.m_animSwitchAbs = (layout.FindViewById("sw_list_friend3_player") as LanbeTix.Gfx.AbsoluteLayout);
			// The capacity is the format length plus room for the substituted number, and the same
			// builder is reused for both names.
			System.Text.StringBuilder texName = new System.Text.StringBuilder(this.m_otherBGTexFormat.Length + 8);
			this.m_otherBGTexUVs = new UnityEngine.Rect[2];
			for(int i = 0; i < this.m_otherBGTexUVs.Length; ++i) {
				texName.Clear();
				// The format's placeholder receives 1 and then 2, so the two texture names differ
				// only by that number.
				texName.AppendFormat(this.m_otherBGTexFormat, (i + 1));
				LanbeTix.Gfx.TexUVData texUV = uvMan.GetUVData(texName.ToString());
				this.m_otherBGTexUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(texUV);
			}
			return true;
		}

		/// <summary>
		/// Releases the loaded class and title icons; texts and background keep their values until
		/// the next UpdateDisplay.
		/// </summary>
		public override void Clear() {
			if(this.m_uiClassImageList != null) {
				for(int i = 0; i < this.m_uiClassImageList.Count; ++i) {
					this.m_uiClassImageList[i].RemoveImage();
				}
			}
			if(this.m_uiTitleImageList != null) {
				for(int i = 0; i < this.m_uiTitleImageList.Count; ++i) {
					this.m_uiTitleImageList[i].RemoveImage();
				}
			}
		}

		public LandeLor.Net.NetPvpRankingUserData userData { get; set; }

		public int userID {
			get {
				// -1 stands for "no user"; OnClick_Team checks for it before opening anything.
				return (this.userData != null) ? this.userData.userID : -1;
			}
		}

		public string userName {
			get {
				return (this.userData != null) ? this.userData.userName : string.Empty;
			}
		}

		public string rankText {
			get {
				if(this.userData != null) {
					string text = string.Empty;
					// When the common message bank is missing, the rank shows as empty text;
					// otherwise the rank_number template is formatted with userData.rank.
					if(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("common")) {
						text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "rank_number");
						text = string.Format(text, this.userData.rank);
					}
					return text;
				}
				return string.Empty;
			}
		}

		public string winText {
			get {
				return (this.userData != null) ? this.userData.win.ToString() : string.Empty;
			}
		}

		public string rateText {
			get {
				return (this.userData != null) ? this.userData.rate.ToString() : string.Empty;
			}
		}

		public int classID {
			get {
				// -1 when there is no userData; it is passed unchanged to SetPvpClassImage.
				return (this.userData != null) ? this.userData.classID : -1;
			}
		}

		public int titleID {
			get {
				return (this.userData != null) ? this.userData.titleID : -1;
			}
		}

		public void UpdateDisplay() {
			if(this.m_btnList != null) {
				bool isActive = true;
				for(int i = 0; i < this.m_btnList.Count; ++i) {
					// isOwn is the same for every button, so all of them are hidden on the local
					// player's row and all are shown on other rows.
					if(this.isOwn) {
						isActive = false;
					} else {
						isActive = true;
					}					
					this.m_btnList[i].SetVisible(isActive);
				}
			}

			if(this.m_txtNames != null) {
				for(int i = 0; i < this.m_txtNames.Count; ++i) {
					this.m_txtNames[i].text = userName;
				}
			}

			if(this.m_txtWins != null) {
				for(int i = 0; i < this.m_txtWins.Count; ++i) {
					this.m_txtWins[i].text = winText;
				}
			}

			if(this.m_txtRates != null) {
				for(int i = 0; i < this.m_txtRates.Count; ++i) {
					this.m_txtRates[i].text = rateText;
				}
			}
			
			if(this.m_txtRank != null) {
				for(int i = 0; i < this.m_txtRank.Count; ++i) {
					this.m_txtRank[i].text = rankText;
				}
			}

			if(this.m_uiClassImageList != null) {
				for(int i = 0; i < this.m_uiClassImageList.Count; ++i) {
					this.m_uiClassImageList[i].SetPvpClassImage(this.classID, Common.TextureLoader.PachType.S);
				}
			}

			if(this.m_uiTitleImageList != null) {
				for(int i = 0; i < this.m_uiTitleImageList.Count; ++i) {
					this.m_uiTitleImageList[i].SetTitleImage(titleID, Common.TextureLoader.PachType.S);
				}
			}

			if(this.m_uiOtherBG != null) {
				// Alternates backgrounds by row: index 4 uses the first UV and index 5 the second.
				this.m_uiOtherBG.uvRect = this.m_otherBGTexUVs[this.index % 2];
			}

			if(this.m_animSwitchAbs != null) {
				// 1 for the own row and 0 otherwise, given as both arguments to the sibling
				// animation switch.
				int freq = this.isOwn ? 1 : 0;
				this.m_animSwitchAbs.StartSiblingAnimGoStop(freq, freq);
			}
		}
		public void OnClick_Team() {
			// Without userData there is no user to show, so the press is ignored.
			if(this.userID == -1) {
				return;
			}
			// The chosen user's ID and name are stored in the shared config before the transition
			// to the team view is requested.
			TeamShowWindow.config.userID = this.userID;
			TeamShowWindow.config.nickname = this.userName;
			TransitionRoot.ChangeChildOverTransition(Common.UIAssetManager.Type.FormationEditTeamShow, null, true);
		}
	}
}
