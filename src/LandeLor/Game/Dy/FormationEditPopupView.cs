/*
 * Runs one popup with three modes for editing a team: a team name typed into an input field, a
 * paged grid of ten motion buttons, and a paged grid of four background buttons. StartPopupWindow
 * launches Co_Start, which builds the working lists and page counters for the chosen mode, freezes
 * the pop layout on the frame matching that mode, refreshes the titles and page arrows, and plays
 * the show animation. The item, arrow, cancel and decide buttons call back into the OnClick_
 * methods. Tapping an item updates the working ID and notifies parentView immediately, but only
 * OnClick_Decide copies the working value into the static config before Co_Exit hides the popup.
 * isRun stays true from the start until the hide animation has finished.
 */
namespace LandeLor.Game.Dy
{
	public class FormationEditPopupView : UIObject
	{
		public FormationEditView parentView
		{
			get;
			set;
		}

		/// <summary>
		/// Holds the values the popup opens with and, after Decide, the chosen result. It is
		/// static, so every instance reads and writes the same object.
		/// </summary>
		public static FormationEditPopupView.Config config = new FormationEditPopupView.Config();

		private const int cMOTION_BUTTON_NUM = 10;

		private const int cBG_BUTTON_NUM = 4;

		/// <summary>
		/// Title message labels, read in step with m_uiTitleTextList by position, so that list may
		/// hold at most three entries.
		/// </summary>
		private static string[] cPopupTitleLabelTbl = new string[]
		{
			"teamedit_popup_title_teamname",
			"teamedit_popup_title_motion",
			"teamedit_popup_title_background"
		};

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_uiTitleTextList;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_uiGuideText;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_uiPageTextList;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_uiButtonTextList;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<LoadImageIcon> m_uiButtonBGImage;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<FormationEditPopupWindowButton> m_btnParts;

		/// <summary>
		/// Found during layout setup. The text it holds when editing ends becomes m_teamName.
		/// </summary>
		private UnityEngine.UI.InputField m_InputField;

		/// <summary>
		/// Its animation is stopped on the frame equal to the window type number each time a window
		/// opens.
		/// </summary>
		private LanbeTix.Gfx.AbsoluteLayout m_popAbs;

		private FormationEditPopupView.WindowType m_windowType;

		/// <summary>
		/// Pairs each motion label with the motion button of the same index. The _ForMap lookups
		/// treat a pair's enumeration position as its slot on the page.
		/// </summary>
		private System.Collections.Generic.Dictionary<UnityEngine.UI.Text, FormationEditPopupWindowButton> m_uiMotionBtnList;

		/// <summary>
		/// Pairs each background icon with the background button of the same index. Slots are read
		/// by enumeration position, as for motions.
		/// </summary>
		private System.Collections.Generic.Dictionary<LoadImageIcon, FormationEditPopupWindowButton> m_uiBGBtnList;

		/// <summary>
		/// Every selectable wallpaper, paged four at a time: common database entries first, then
		/// the user's own in the user's order.
		/// </summary>
		private System.Collections.Generic.List<LandeLor.Game.Common.DbWallpaper> m_ownBgList;

		/// <summary>
		/// Every selectable motion, paged ten at a time: common database entries first, then the
		/// user's own in the user's order.
		/// </summary>
		private System.Collections.Generic.List<LandeLor.Game.Common.DbMotion> m_ownMotionList;

		/// <summary>
		/// Working team name, motion and background. OnClick_Decide copies the one for the current
		/// mode into config, and Cancel discards them.
		/// </summary>
		private string m_teamName = string.Empty;

		private int m_bgID;

		private int m_motionID;

		/// <summary>
		/// Zero-based current page. m_pageMax is the page count, and the initializers keep it at 1
		/// or more.
		/// </summary>
		private int m_page;

		private int m_pageMax = 1;

		public enum WindowType
		{
			TeamName,
			Motion,
			BackGround
		}

		/// <summary>
		/// motionCharaID starts at -1 while the other numbers start at 0. The popup passes
		/// motionCharaID and motionPosition unchanged to parentView.OnClickMotion.
		/// </summary>
		public class Config
		{
			public string teamName
			{
				get;
				set;
			}

			public int backgroundID
			{
				get;
				set;
			}

			public int motionID
			{
				get;
				set;
			}

			public int motionPosition
			{
				get;
				set;
			}

			public int motionCharaID
			{
				get;
				set;
			}

			public Config()
			{
				this.teamName = string.Empty;
				this.backgroundID = 0;
				this.motionID = 0;
				this.motionPosition = 0;
				this.motionCharaID = -1;
			}
		}

		/// <summary>
		/// Set true by StartPopupWindow, and false when Co_Exit finishes or Co_Restart runs.
		/// </summary>
		public bool isRun
		{
			get;
			set;
		}

		/// <summary>
		/// Binds the animated root and pop layouts, then searches under the team-name input node
		/// for its tap button and its InputField, using the first of each. A tap activates the
		/// input field. Finished edits are stored as m_teamName; value changes during typing are
		/// ignored.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			base.m_animInOutAbs = (layout.FindViewById("root_form_edit_window_layout_root") as LanbeTix.Gfx.AbsoluteLayout);
			this.m_popAbs = (layout.FindViewById("pop") as LanbeTix.Gfx.AbsoluteLayout);
			LanbeTix.Gfx.LayoutUGUIRuntime component = base.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
			LanbeTix.Gfx.AbsoluteLayout obj = layout.FindViewByExId("sw_form_edit_window_01_teamname_input") as LanbeTix.Gfx.AbsoluteLayout;
			FormationEditPopupWindowInputFieldButton[] array = LanbeTix.Gfx.LayoutUGUIUtility.SearchComponentsInChildren<FormationEditPopupWindowInputFieldButton>(component, obj);
			if (array != null)
			{
				array[0].onClick = new System.Action(this.OnClickInputField);
			}
			UnityEngine.UI.InputField[] array2 = LanbeTix.Gfx.LayoutUGUIUtility.SearchComponentsInChildren<UnityEngine.UI.InputField>(component, obj);
			if (array2 != null)
			{
				this.m_InputField = array2[0];
				this.m_InputField.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<string>(this.OnCallbackChangedInputText));
				this.m_InputField.onEndEdit.AddListener(new UnityEngine.Events.UnityAction<string>(this.OnCallbackEditedInputText));
			}
			return true;
		}

		/// <summary>
		/// Only clears isRun. Lists and pages are rebuilt each time a window is started.
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			base.AddRefreshCount();
			this.InitializeInner();
			base.SubRefreshCount();
			yield break;
		}

		public override System.Collections.IEnumerator Co_Clear()
		{
			base.AddRefreshCount();
			base.SubRefreshCount();
			yield break;
		}

		protected override System.Collections.IEnumerator Co_Show()
		{
			// The transition count covers only the start of the in-animation. The coroutine then
			// yields one frame, without waiting for the animation to end.
			base.AddTransitionCount();
			base.m_animInOutAbs.StartAllAnimIn();
			base.SubTransitionCount();
			yield return null;
		}

		protected override System.Collections.IEnumerator Co_Hide()
		{
			base.AddTransitionCount();
			base.m_animInOutAbs.StartAllAnimOut();
			base.SubTransitionCount();
			yield return null;
		}

		private void InitializeInner()
		{
			this.isRun = false;
		}

		/// <summary>
		/// Shows or hides every button of the given parts type. The second SetVisible argument is
		/// false here, so a shown button is never marked untouchable.
		/// </summary>
		private void SetArrowButtonVisible(FormationEditPopupWindowButton.PartsType _wt, bool _view)
		{
			if (this.m_btnParts != null)
			{
				for (int i = 0; i < this.m_btnParts.Count; i++)
				{
					if (this.m_btnParts[i].partsType == _wt)
					{
						this.m_btnParts[i].SetVisible(_view, false);
					}
				}
			}
		}

		/// <summary>
		/// Fills every title text and the guide text from the "day" message bank. Outside team-name
		/// mode it also sets arrow visibility and the page label. For example, page 0 of 3 hides
		/// Prev, shows Next and reads "1 / 3".
		/// </summary>
		private void UpdateDisplay()
		{
			LanbeTix.MessageBank bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("day");
			int windowType = (int)this.m_windowType;
			if (this.m_uiTitleTextList != null)
			{
				for (int i = 0; i < this.m_uiTitleTextList.Count; i++)
				{
					if (null != this.m_uiTitleTextList[i] && bank != null)
					{
						string messageByLabel = bank.GetMessageByLabel(FormationEditPopupView.cPopupTitleLabelTbl[i], 0);
						this.m_uiTitleTextList[i].text = messageByLabel;
					}
				}
			}
			if (null != this.m_uiGuideText)
			{
				this.m_uiGuideText.text = bank.GetMessageByLabel("teamedit_popup_help_teamname", 0);
			}
			if (this.m_windowType != FormationEditPopupView.WindowType.TeamName)
			{
				if (this.m_btnParts != null)
				{
					bool view = true;
					bool view2 = true;
					// Next hides on the last page. With m_pageMax 3 and m_page 2, the test 3 - 1
					// <= 2 holds.
					if (this.m_pageMax - 1 <= this.m_page)
					{
						view = false;
					}
					if (this.m_page <= 0)
					{
						view2 = false;
					}
					this.SetArrowButtonVisible(FormationEditPopupWindowButton.PartsType.Prev, view2);
					this.SetArrowButtonVisible(FormationEditPopupWindowButton.PartsType.Next, view);
				}
				// Page labels are read at the window type number (1 for Motion, 2 for BackGround),
				// so the list needs an entry at that position.
				if (this.m_uiPageTextList != null && null != this.m_uiPageTextList[(int)this.m_windowType])
				{
					this.m_uiPageTextList[(int)this.m_windowType].text = (this.m_page + 1).ToString() + " / " + this.m_pageMax.ToString();
				}
			}
		}

		/// <summary>
		/// Seeds the input field and the working name from config, limits input to 15 characters,
		/// and uses the standard content type.
		/// </summary>
		private void StartInitializeTeamName()
		{
			if (null != this.m_InputField)
			{
				this.m_InputField.characterLimit = 15;
				this.m_InputField.text = FormationEditPopupView.config.teamName;
				this.m_InputField.contentType = UnityEngine.UI.InputField.ContentType.Standard;
			}
			this.m_teamName = FormationEditPopupView.config.teamName;
		}

		/// <summary>
		/// Returns the first motion-item button whose serialized index equals _index, skipping
		/// every other parts type. Returns null when none matches.
		/// </summary>
		private FormationEditPopupWindowButton GetMotionButtonUI(int _index)
		{
			if (this.m_btnParts != null)
			{
				for (int i = 0; i < this.m_btnParts.Count; i++)
				{
					FormationEditPopupWindowButton formationEditPopupWindowButton = this.m_btnParts[i];
					switch (formationEditPopupWindowButton.partsType)
					{
                        case FormationEditPopupWindowButton.PartsType.Item1:
                        case FormationEditPopupWindowButton.PartsType.Item2:
                        case FormationEditPopupWindowButton.PartsType.Item3:
                        case FormationEditPopupWindowButton.PartsType.Item4:
                        case FormationEditPopupWindowButton.PartsType.Item5:
                        case FormationEditPopupWindowButton.PartsType.Item6:
                        case FormationEditPopupWindowButton.PartsType.Item7:
                        case FormationEditPopupWindowButton.PartsType.Item8:
                        case FormationEditPopupWindowButton.PartsType.Item9:
                        case FormationEditPopupWindowButton.PartsType.Item10:
                            if (this.m_btnParts[i].index == _index)
                            {
                                return this.m_btnParts[i];
                            }
                            break;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Blanks every motion label and hides its button before a page is drawn, so slots past the
		/// end of the list stay empty.
		/// </summary>
		private void InitMotionButton()
		{
			if (this.m_uiMotionBtnList != null)
			{
				foreach (System.Collections.Generic.KeyValuePair<UnityEngine.UI.Text, FormationEditPopupWindowButton> current in this.m_uiMotionBtnList)
				{
					current.Key.text = string.Empty;
					current.Value.SetVisible(false, false);
				}
			}
		}

		/// <summary>
		/// Returns the button at enumeration position _index. Returns null when the map is missing
		/// or has fewer entries.
		/// </summary>
		private FormationEditPopupWindowButton GetMotionButtonUI_ForMap(int _index)
		{
			if (this.m_uiMotionBtnList != null)
			{
				int num = 0;
				using (System.Collections.Generic.Dictionary<UnityEngine.UI.Text, FormationEditPopupWindowButton>.Enumerator enumerator = this.m_uiMotionBtnList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<UnityEngine.UI.Text, FormationEditPopupWindowButton> current = enumerator.Current;
						if (num == _index)
						{
							return current.Value;
						}
						num++;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the label at enumeration position _index, as the matching button lookup does.
		/// </summary>
		private UnityEngine.UI.Text GetMotionButtonTextUI_ForMap(int _index)
		{
			if (this.m_uiMotionBtnList != null)
			{
				int num = 0;
				using (System.Collections.Generic.Dictionary<UnityEngine.UI.Text, FormationEditPopupWindowButton>.Enumerator enumerator = this.m_uiMotionBtnList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<UnityEngine.UI.Text, FormationEditPopupWindowButton> current = enumerator.Current;
						if (num == _index)
						{
							return current.Key;
						}
						num++;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Fills the ten slots of a page: slot i shows list entry _page * 10 + i, so page 1, slot 3
		/// shows entry 13. A slot past the list end or holding a null entry stays hidden. Each
		/// shown button takes the motion's id as its ID.
		/// </summary>
		private void SetupMotionButton(int _page)
		{
			this.InitMotionButton();
			for (int i = 0; i < 10; i++)
			{
				int num = _page * 10 + i;
				if (num < this.m_ownMotionList.Count)
				{
					LandeLor.Game.Common.DbMotion dbMotion = this.m_ownMotionList[num];
					if (dbMotion != null)
					{
						int motion_id = dbMotion.motion_id;
						string motion_name = dbMotion.motion_name;
						FormationEditPopupWindowButton motionButtonUI_ForMap = this.GetMotionButtonUI_ForMap(i);
						if (null != motionButtonUI_ForMap)
						{
							motionButtonUI_ForMap.ID = motion_id;
							motionButtonUI_ForMap.SetVisible(true, false);
						}
						UnityEngine.UI.Text motionButtonTextUI_ForMap = this.GetMotionButtonTextUI_ForMap(i);
						if (null != motionButtonTextUI_ForMap)
						{
							motionButtonTextUI_ForMap.text = motion_name;
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles a tap on item _no (0 to 9). The button whose serialized index matches is
		/// decided, its ID becomes the working motion, and parentView is told at once along with
		/// config's chara id and position. All other buttons are forced off. Matching is by index,
		/// not ID, so each button's index must equal its item offset.
		/// </summary>
		private void SetDecideMotionButtonStatus(int _no)
		{
			if (this.m_uiMotionBtnList != null)
			{
				using (System.Collections.Generic.Dictionary<UnityEngine.UI.Text, FormationEditPopupWindowButton>.Enumerator enumerator = this.m_uiMotionBtnList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<UnityEngine.UI.Text, FormationEditPopupWindowButton> current = enumerator.Current;
						if (_no == current.Value.index)
						{
							current.Value.Decide();
							this.m_motionID = current.Value.ID;
							if (null != this.parentView)
							{
								this.parentView.OnClickMotion(FormationEditPopupView.config.motionCharaID, this.m_motionID, FormationEditPopupView.config.motionPosition);
							}
						}
						else
						{
							current.Value.ForceOffIdle();
						}
					}
					return;
				}
			}
		}

		/// <summary>
		/// Highlights by motion ID rather than by slot: the button whose ID equals _motionID goes
		/// into the decided idle state and the rest are forced off. Runs after the popup is shown
		/// and after each page change.
		/// </summary>
		private void SetMotionButtonForceSelect(int _motionID)
		{
			if (this.m_uiMotionBtnList != null)
			{
				using (System.Collections.Generic.Dictionary<UnityEngine.UI.Text, FormationEditPopupWindowButton>.Enumerator enumerator = this.m_uiMotionBtnList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<UnityEngine.UI.Text, FormationEditPopupWindowButton> current = enumerator.Current;
						if (_motionID == current.Value.ID)
						{
							current.Value.ForceDecideIdle();
						}
						else
						{
							current.Value.ForceOffIdle();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the page holding the first entry with this motion id; for example, entry 23
		/// gives page 2. An absent id gives page 0.
		/// </summary>
		private int GetSelectedMotionPage(int _motionID)
		{
			int result = 0;
			if (this.m_ownMotionList != null)
			{
				for (int i = 0; i < this.m_ownMotionList.Count; i++)
				{
					if (_motionID == this.m_ownMotionList[i].motion_id)
					{
						result = i / 10;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Remainder test on the id: 6800005 leaves 5 and counts as common, while 6801200 leaves
		/// 1200 and does not. Common motions are listed without the user owning them.
		/// </summary>
		private bool IsMotionCommon(int _motionID)
		{
			int num = _motionID % 6800000;
			return num < 1000;
		}

		/// <summary>
		/// Builds the motion list, maps labels to buttons, finds the page holding config.motionID
		/// and draws that page. If the motion database is missing, it returns with the list empty
		/// and no buttons mapped.
		/// </summary>
		private void StartInitializeMotion()
		{
			if (this.m_ownMotionList == null)
			{
				this.m_ownMotionList = new System.Collections.Generic.List<LandeLor.Game.Common.DbMotion>();
			}
			this.m_ownMotionList.Clear();
			LandeLor.Game.Common.MotionDatabase motion = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.motion;
			if (null == motion)
			{
				return;
			}
			for (int i = 0; i < motion.motionDatabase.Count; i++)
			{
				LandeLor.Game.Common.DbMotion dbMotion = motion.motionDatabase[i];
				bool flag = this.IsMotionCommon(dbMotion.motion_id);
				if (flag)
				{
					this.m_ownMotionList.Add(dbMotion);
				}
			}
			LandeLor.Game.Common.UserData user = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.user;
			if (0 < user.motionList.Count)
			{
				for (int j = 0; j < user.motionList.Count; j++)
				{
					int motionId = user.motionList[j];
					LandeLor.Game.Common.DbMotion motionData = motion.GetMotionData(motionId);
					// Each user id is looked up and appended as returned. SetupMotionButton leaves
					// a slot hidden when its entry is null.
					this.m_ownMotionList.Add(motionData);
				}
			}
			if (this.m_uiMotionBtnList == null)
			{
				this.m_uiMotionBtnList = new System.Collections.Generic.Dictionary<UnityEngine.UI.Text, FormationEditPopupWindowButton>();
			}
			this.m_uiMotionBtnList.Clear();
			if (this.m_uiButtonTextList != null)
			{
				for (int k = 0; k < this.m_uiButtonTextList.Count; k++)
				{
					// Label k is paired with the motion button whose index is k. Dictionary.Add
					// throws if the same label appears twice.
					this.m_uiMotionBtnList.Add(this.m_uiButtonTextList[k], this.GetMotionButtonUI(k));
				}
			}
			this.m_motionID = FormationEditPopupView.config.motionID;
			this.m_page = this.GetSelectedMotionPage(this.m_motionID);
			int num = this.m_ownMotionList.Count;
			int num2 = num % 10;
			// The page count rounds up. For 23 motions, 23 / 10 = 2, plus 1 for the remainder of
			// 3, gives 3 pages. An empty list gives 0, which is raised to 1.
			this.m_pageMax = num / 10 + ((0 < num2) ? 1 : 0);
			if (0 >= this.m_pageMax)
			{
				this.m_pageMax = 1;
			}
			this.SetupMotionButton(this.m_page);
		}

		/// <summary>
		/// Same lookup as GetMotionButtonUI, limited to the four background parts types.
		/// </summary>
		private FormationEditPopupWindowButton GetBackgroundButtonUI(int _index)
		{
			if (this.m_btnParts != null)
			{
				for (int i = 0; i < this.m_btnParts.Count; i++)
				{
					FormationEditPopupWindowButton formationEditPopupWindowButton = this.m_btnParts[i];
					switch (formationEditPopupWindowButton.partsType)
					{
                        case FormationEditPopupWindowButton.PartsType.BGItem1:
                        case FormationEditPopupWindowButton.PartsType.BGItem2:
                        case FormationEditPopupWindowButton.PartsType.BGItem3:
                        case FormationEditPopupWindowButton.PartsType.BGItem4:
                            if (_index == this.m_btnParts[i].index)
                            {
                                return this.m_btnParts[i];
                            }
                            break;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Background counterpart of SetDecideMotionButtonStatus: the tapped button is decided, its
		/// ID becomes m_bgID, and parentView.OnClickBackground receives it at once.
		/// </summary>
		private void SetDecideBGButtonStatus(int _no)
		{
			if (this.m_uiBGBtnList != null)
			{
				using (System.Collections.Generic.Dictionary<LoadImageIcon, FormationEditPopupWindowButton>.Enumerator enumerator = this.m_uiBGBtnList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<LoadImageIcon, FormationEditPopupWindowButton> current = enumerator.Current;
						if (current.Value.index == _no)
						{
							current.Value.Decide();
							this.m_bgID = current.Value.ID;
							if (null != this.parentView)
							{
								this.parentView.OnClickBackground(this.m_bgID);
							}
						}
						else
						{
							current.Value.ForceOffIdle();
						}
					}
					return;
				}
			}
		}

		/// <summary>
		/// Removes each icon's image and hides its button before a page is drawn.
		/// </summary>
		private void InitBackgroundButton()
		{
			if (this.m_uiBGBtnList != null)
			{
				foreach (System.Collections.Generic.KeyValuePair<LoadImageIcon, FormationEditPopupWindowButton> current in this.m_uiBGBtnList)
				{
					current.Key.RemoveImage();
					current.Value.SetVisible(false, false);
				}
			}
		}

		/// <summary>
		/// Returns the background button at enumeration position _index, or null.
		/// </summary>
		private FormationEditPopupWindowButton GetBGButtonUI_ForMap(int _index)
		{
			if (this.m_uiBGBtnList != null)
			{
				int num = 0;
				using (System.Collections.Generic.Dictionary<LoadImageIcon, FormationEditPopupWindowButton>.Enumerator enumerator = this.m_uiBGBtnList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<LoadImageIcon, FormationEditPopupWindowButton> current = enumerator.Current;
						if (num == _index)
						{
							return current.Value;
						}
						num++;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the background icon at enumeration position _index, or null.
		/// </summary>
		private LoadImageIcon GetBGButtonImageUI_ForMap(int _index)
		{
			if (this.m_uiBGBtnList != null)
			{
				int num = 0;
				using (System.Collections.Generic.Dictionary<LoadImageIcon, FormationEditPopupWindowButton>.Enumerator enumerator = this.m_uiBGBtnList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<LoadImageIcon, FormationEditPopupWindowButton> current = enumerator.Current;
						if (num == _index)
						{
							return current.Key;
						}
						num++;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Four slots per page: slot i shows entry _page * 4 + i, so page 2, slot 1 shows entry 9.
		/// Its icon loads that wallpaper's button image.
		/// </summary>
		private void SetupBGButton(int _page)
		{
			this.InitBackgroundButton();
			for (int i = 0; i < 4; i++)
			{
				int num = _page * 4 + i;
				if (num < this.m_ownBgList.Count)
				{
					LandeLor.Game.Common.DbWallpaper dbWallpaper = this.m_ownBgList[num];
					if (dbWallpaper != null)
					{
						int wallpaper_id = dbWallpaper.wallpaper_id;
						FormationEditPopupWindowButton bGButtonUI_ForMap = this.GetBGButtonUI_ForMap(i);
						LoadImageIcon bGButtonImageUI_ForMap = this.GetBGButtonImageUI_ForMap(i);
						bGButtonUI_ForMap.ID = wallpaper_id;
						bGButtonUI_ForMap.SetVisible(true, false);
						bGButtonImageUI_ForMap.SetTeamEditBackgroundButtonImage(wallpaper_id);
					}
				}
			}
		}

		/// <summary>
		/// Marks the button whose ID equals _bgID as decided and forces the rest off. Page changes
		/// call it again to keep the choice marked.
		/// </summary>
		private void SetBGButtonForceSelect(int _bgID)
		{
			if (this.m_uiBGBtnList != null)
			{
				int bgID = _bgID;
				using (System.Collections.Generic.Dictionary<LoadImageIcon, FormationEditPopupWindowButton>.Enumerator enumerator = this.m_uiBGBtnList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<LoadImageIcon, FormationEditPopupWindowButton> current = enumerator.Current;
						if (bgID == current.Value.ID)
						{
							current.Value.ForceDecideIdle();
						}
						else
						{
							current.Value.ForceOffIdle();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the page of the first entry with this wallpaper id; for example, entry 9 gives
		/// page 2. Gives 0 when the id is absent or the button map has not been built yet.
		/// </summary>
		private int GetSelectedBGPage(int _bgID)
		{
			int result = 0;
			if (this.m_uiBGBtnList != null)
			{
				for (int i = 0; i < this.m_ownBgList.Count; i++)
				{
					if (_bgID == this.m_ownBgList[i].wallpaper_id)
					{
						result = i / 4;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Remainder test: 6900012 leaves 12 and is common, while 6902000 leaves 2000 and is not.
		/// </summary>
		private bool IsWallpaperCommon(int _wpID)
		{
			int num = _wpID % 6900000;
			return num < 1000;
		}

		/// <summary>
		/// Background counterpart of StartInitializeMotion, with four slots per page. If the
		/// wallpaper database is missing, it returns before clearing, so the earlier list and map
		/// remain.
		/// </summary>
		private void StartInitializeBackground()
		{
			if (this.m_ownBgList == null)
			{
				this.m_ownBgList = new System.Collections.Generic.List<LandeLor.Game.Common.DbWallpaper>();
			}
			LandeLor.Game.Common.WallpaperDatabase wallpaper = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.wallpaper;
			if (null == wallpaper)
			{
				return;
			}
			this.m_ownBgList.Clear();
			for (int i = 0; i < wallpaper.wallpaperDatabase.Count; i++)
			{
				LandeLor.Game.Common.DbWallpaper dbWallpaper = wallpaper.wallpaperDatabase[i];
				bool flag = this.IsWallpaperCommon(dbWallpaper.wallpaper_id);
				if (flag)
				{
					this.m_ownBgList.Add(dbWallpaper);
				}
			}
			LandeLor.Game.Common.UserData user = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.user;
			if (0 < user.backgroundList.Count)
			{
				for (int j = 0; j < user.backgroundList.Count; j++)
				{
					int wallpaper_id = user.backgroundList[j];
					LandeLor.Game.Common.DbWallpaper wallpaperData = wallpaper.GetWallpaperData(wallpaper_id);
					this.m_ownBgList.Add(wallpaperData);
				}
			}
			if (this.m_uiBGBtnList == null)
			{
				this.m_uiBGBtnList = new System.Collections.Generic.Dictionary<LoadImageIcon, FormationEditPopupWindowButton>();
			}
			this.m_uiBGBtnList.Clear();
			if (this.m_uiButtonBGImage != null)
			{
				for (int k = 0; k < this.m_uiButtonBGImage.Count; k++)
				{
					this.m_uiBGBtnList.Add(this.m_uiButtonBGImage[k], this.GetBackgroundButtonUI(k));
				}
			}
			this.m_bgID = FormationEditPopupView.config.backgroundID;
			this.m_page = this.GetSelectedBGPage(this.m_bgID);
			int num = this.m_ownBgList.Count;
			int num2 = num % 4;
			// For 10 wallpapers, 10 / 4 = 2, plus 1 for the remainder of 2, gives 3 pages.
			this.m_pageMax = num / 4 + ((0 < num2) ? 1 : 0);
			if (0 >= this.m_pageMax)
			{
				this.m_pageMax = 1;
			}
			this.SetupBGButton(this.m_page);
		}

		/// <summary>
		/// Rebuilds the data and the first visible page for the chosen mode before anything is
		/// shown.
		/// </summary>
		private void PreInitializeStartWindow(FormationEditPopupView.WindowType _wt)
		{
			switch (_wt)
			{
            case FormationEditPopupView.WindowType.TeamName:
                this.StartInitializeTeamName();
                break;
            case FormationEditPopupView.WindowType.Motion:
                this.StartInitializeMotion();
                break;
            case FormationEditPopupView.WindowType.BackGround:
                this.StartInitializeBackground();
                break;
			}
		}

		/// <summary>
		/// Restores the highlight of the configured motion or background. Team-name mode has
		/// nothing to mark.
		/// </summary>
		private void PostInitializeStartWindow(FormationEditPopupView.WindowType _wt)
		{
			switch (_wt)
			{
                case FormationEditPopupView.WindowType.TeamName:
                    break;
                case FormationEditPopupView.WindowType.Motion:
                    this.SetMotionButtonForceSelect(FormationEditPopupView.config.motionID);
                    break;
                case FormationEditPopupView.WindowType.BackGround:
                    this.SetBGButtonForceSelect(FormationEditPopupView.config.backgroundID);
                    break;
			}
		}

		/// <summary>
		/// Order matters here. UpdateDisplay reads the page counters filled by the pre-initialize
		/// step, and the highlight is applied only after the show coroutine completes.
		/// </summary>
		private System.Collections.IEnumerator Co_Start(FormationEditPopupView.WindowType _windowType)
		{
			this.PreInitializeStartWindow(_windowType);
			int frame = (int)_windowType;
			this.m_windowType = _windowType;
			// Stops the pop layout on frame 0, 1 or 2 according to the mode.
			this.m_popAbs.StartAllAnimGoStop(frame, frame);
			this.UpdateDisplay();
			yield return base.StartCoroutine(this.Co_Show());
			this.PostInitializeStartWindow(_windowType);
			yield break;
		}

		/// <summary>
		/// Does nothing when parentView is unset. Otherwise it marks the popup as running and
		/// starts Co_Start.
		/// </summary>
		public void StartPopupWindow(FormationEditPopupView.WindowType _windowType)
		{
			if (null == this.parentView)
			{
				return;
			}
            this.isRun = true;
			base.StartCoroutine(this.Co_Start(_windowType));
		}

		/// <summary>
		/// Waits for the hide animation to finish before clearing isRun.
		/// </summary>
		private System.Collections.IEnumerator Co_Exit()
		{
			yield return base.StartCoroutine(this.Co_Hide());
			this.isRun = false;
			yield break;
		}

		/// <summary>
		/// Moves one page back or forward, clamping to the range 0 to m_pageMax - 1. It then
		/// redraws the page, reapplies the current selection by ID and refreshes the arrows. For
		/// example, Next on page 2 of 3 makes m_page 3, which is clamped back to 2. In team-name
		/// mode it only refreshes the display.
		/// </summary>
		private void UpdateList(FormationEditPopupView.WindowType _wt, bool _isPrev)
		{
			if (_isPrev)
			{
				if ((this.m_page -= 1) <= 0)
				{
					this.m_page = 0;
				}
			}
			else if ((this.m_page += 1) >= this.m_pageMax)
			{
				this.m_page = this.m_pageMax - 1;
			}
			switch (_wt)
			{
			case FormationEditPopupView.WindowType.Motion:
				this.SetupMotionButton(this.m_page);
				this.SetMotionButtonForceSelect(this.m_motionID);
				break;
			case FormationEditPopupView.WindowType.BackGround:
				this.SetupBGButton(this.m_page);
				this.SetBGButtonForceSelect(this.m_bgID);
				break;
			}
			this.UpdateDisplay();
		}

		/// <summary>
		/// Called by item buttons with their offset from Item1.
		/// </summary>
		public void OnClick_MotionItem(int _index)
		{
			this.SetDecideMotionButtonStatus(_index);
		}

		public void OnClick_BGItem(int _index)
		{
			this.SetDecideBGButtonStatus(_index);
		}

		public void OnClick_Prev()
		{
			this.UpdateList(this.m_windowType, true);
		}

		public void OnClick_Next()
		{
			this.UpdateList(this.m_windowType, false);
		}

		/// <summary>
		/// Closes the popup without touching config.
		/// </summary>
		public void OnClick_Cancel()
		{
			base.StartCoroutine(this.Co_Exit());
		}

		/// <summary>
		/// Commits only the current mode's working value to the static config, then hides the
		/// popup. parentView has already been told about motion and background picks when they were
		/// tapped.
		/// </summary>
		public void OnClick_Decide()
		{
			switch (this.m_windowType)
			{
			case FormationEditPopupView.WindowType.TeamName:
				FormationEditPopupView.config.teamName = this.m_teamName;
				break;
            case FormationEditPopupView.WindowType.Motion:
                FormationEditPopupView.config.motionID = this.m_motionID;
				break;
            case FormationEditPopupView.WindowType.BackGround:
                FormationEditPopupView.config.backgroundID = this.m_bgID;
				break;
			}
			base.StartCoroutine(this.Co_Exit());
		}

		private void OnClickInputField()
		{
			if (null != this.m_InputField)
			{
				this.m_InputField.ActivateInputField();
			}
		}

		public void OnCallbackChangedInputText(string text)
		{
		}

		/// <summary>
		/// Stores the finished text as the working name. It reaches config only through Decide.
		/// </summary>
		public void OnCallbackEditedInputText(string text)
		{
			this.m_teamName = text;
		}
	}
}
