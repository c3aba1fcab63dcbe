/*
 * Drives one row of the member selection list: it shows a character's name, icon, attendance,
 * condition, remaining condition time, background and per-mode buttons, and forwards clicks as the
 * character's id. InitializeFromLayout must run first, because it builds the UV rectangle tables
 * that UpdateDisplay and attendUV index into. The owning view assigns charaData, isSelect, mode
 * and LotteryRate, then calls UpdateDisplay. Update keeps the countdown text current and writes
 * Normal back into charaData once the recovery time has passed. Click handlers pass characterID to
 * whichever callbacks are assigned; characterID is -1 while no data is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class MemberSelectMenuItem : UIObject
	{
		[SerializeField]
		private Text m_uiCharaName;

		[SerializeField]
		private LoadImageIcon m_uiCharaImage;

		[SerializeField]
		private RawImageEx m_uiAttendance;

		[SerializeField]
		private ConditionIcon m_uiCondition;

		[SerializeField]
		private Text m_uiRemainTime;

		[SerializeField]
		private RawImageEx m_uiRemainTimeImage;

		[SerializeField]
		private RawImageEx m_uiBack;

		[SerializeField]
		private RawImageEx m_imgCheckCureMulti;

		[SerializeField]
		private RawImageEx m_imgCharaSelect;

		[SerializeField]
		private List<BaseMenuBtnParts> m_btnParts;

		[SerializeField]
		private ManualNumberDigit m_numRareDrop;
		
		/// <summary>
		/// UV rectangles for the attendance icon, one per AttendanceType value, read through
		/// attendUV with a one-based offset.
		/// </summary>
		private Rect[] m_attendanceUVs;

		/// <summary>
		/// Background UVs in BackType order: index 0 is NotSelect, 1 is Select and 2 is Wrong.
		/// </summary>
		private Rect[] m_backUVs;

		/// <summary>
		/// Two UVs for the chara select button image: index 0 when not selected, 1 when selected.
		/// </summary>
		private Rect[] m_selectUVs;

		/// <summary>
		/// Two UVs for the multi-cure check image, chosen the same way as m_selectUVs.
		/// </summary>
		private Rect[] m_cureMultiUVs;

		private MemberSelectMenuView m_master_view;

		private ViewBase m_vbLotteryUp;

		/// <summary>
		/// Member order matches the m_backUVs indices, but UpdateDisplay uses the literal indices
		/// 0, 1 and 2 rather than these members, so reordering here does not change the display.
		/// </summary>
		private enum BackType
		{
			NotSelect,
			Select,
			Wrong
		}

		/// <summary>
		/// The view sets this from its select list in Patrol mode or its cure list in Cure mode,
		/// and UpdateDisplay uses it to pick the background and the button images.
		/// </summary>
		public bool isSelect
		{
			get;
			set;
		}

		public MemberSelectMenuView.Mode mode
		{
			get;
			set;
		}

		public CharacterData charaData
		{
			get;
			set;
		}

		/// <summary>
		/// Returns -1 when no data is assigned, and that -1 is then what the click callbacks
		/// receive.
		/// </summary>
		public int characterID
		{
			get
			{
				if (this.charaData != null)
				{
					return this.charaData.id;
				}
				return -1;
			}
		}

		/// <summary>
		/// Returns an empty string when the Database singleton or its chara table is missing;
		/// otherwise it looks up the full name by characterID.
		/// </summary>
		public string characterName
		{
			get
			{
				if (LanbeTix.SingletonBehaviour<Database>.Instance != null && LanbeTix.SingletonBehaviour<Database>.Instance.chara != null)
				{
					return LanbeTix.SingletonBehaviour<Database>.Instance.chara.GetFullName(this.characterID);
				}
				return string.Empty;
			}
		}

		public DyConst.Condition condition
		{
			get
			{
				if (this.charaData != null)
				{
					return this.charaData.condition;
				}
				return DyConst.Condition.Normal;
			}
		}

		/// <summary>
		/// Defaults to Career when no data is assigned; UpdateDisplay treats any other attendance
		/// as unavailable.
		/// </summary>
		public DyConst.AttendanceType attendanceType
		{
			get
			{
				if (this.charaData != null)
				{
					return this.charaData.attendance;
				}
				return DyConst.AttendanceType.Career;
			}
		}

		/// <summary>
		/// Attendance values map one-based onto m_attendanceUVs, whose names are numbered from 01,
		/// so a value of 1 reads index 0, loaded from member_list_icon_state_01. The table only
		/// exists after InitializeFromLayout.
		/// </summary>
		public Rect attendUV
		{
			get
			{
				return this.m_attendanceUVs[(int)this.attendanceType - 1];
			}
		}

		public MemberSelectMenuView MasterView
		{
			set
			{
				this.m_master_view = value;
			}
		}

		public System.Action<int> onClickChara
		{
			get;
			set;
		}

		public System.Action<int> onClickCureSingle
		{
			get;
			set;
		}

		public System.Action<int> onClickCureMulti
		{
			get;
			set;
		}

		/// <summary>
		/// UpdateDisplay shows this value divided by 100 and enables the lottery-up view only when
		/// it is positive.
		/// </summary>
		public int LotteryRate
		{ get; set; }

		/// <summary>
		/// Builds the four UV tables by formatting numbered texture names from 1 upward. For
		/// example, index 0 of m_attendanceUVs reads member_list_icon_state_01 and index 1 of
		/// m_selectUVs reads btn_member_list_select2. The attendance and background tables are
		/// sized by enum counts, and the other two hold exactly two entries.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			string text = "member_list_icon_state_{0:D2}";
			StringBuilder stringBuilder = new StringBuilder(text.Length + 8);
			this.m_attendanceUVs = new Rect[Utility.EnumCount<DyConst.AttendanceType>()];
			for (int num = 0; num < this.m_attendanceUVs.Length; num++)
			{
				// Each StringBuilder is reused across iterations, so it is cleared before the next
				// name is formatted.
				stringBuilder.Clear();
				stringBuilder.AppendFormat(text, num + 1);
				TexUVData uVData = uvMan.GetUVData(stringBuilder.ToString());
				this.m_attendanceUVs[num] = uVData.MakeUnityUVRect();
			}
			string text2 = "member_list_chara_base_{0:D2}";
			StringBuilder stringBuilder2 = new StringBuilder(text2.Length + 8);
			this.m_backUVs = new Rect[Utility.EnumCount<MemberSelectMenuItem.BackType>()];
			for (int num2 = 0; num2 < this.m_backUVs.Length; num2++)
			{
				stringBuilder2.Clear();
				stringBuilder2.AppendFormat(text2, num2 + 1);
				TexUVData uVData2 = uvMan.GetUVData(stringBuilder2.ToString());
				this.m_backUVs[num2] = uVData2.MakeUnityUVRect();
			}
			// This format has no D2 padding, so the names end in a single digit: select1 and
			// select2.
			string text3 = "btn_member_list_select{0}";
			StringBuilder stringBuilder3 = new StringBuilder(text3.Length + 8);
			this.m_selectUVs = new Rect[2];
			for (int num3 = 0; num3 < this.m_selectUVs.Length; num3++)
			{
				stringBuilder3.Clear();
				stringBuilder3.AppendFormat(text3, num3 + 1);
				TexUVData uVData3 = uvMan.GetUVData(stringBuilder3.ToString());
				this.m_selectUVs[num3] = uVData3.MakeUnityUVRect();
			}
			string text4 = "member_check_{0:D2}";
			StringBuilder stringBuilder4 = new StringBuilder(text4.Length + 8);
			this.m_cureMultiUVs = new Rect[2];
			for (int num4 = 0; num4 < this.m_cureMultiUVs.Length; num4++)
			{
				stringBuilder4.Clear();
				stringBuilder4.AppendFormat(text4, num4 + 1);
				TexUVData uVData4 = uvMan.GetUVData(stringBuilder4.ToString());
				this.m_cureMultiUVs[num4] = uVData4.MakeUnityUVRect();
			}

			// UpdateDisplay skips the lottery display whenever this is null.
			this.m_vbLotteryUp = layout.FindViewByExId("sw_member_list_chara_list_state_present_up");

			return true;
		}

		/// <summary>
		/// Does nothing until charaData is assigned. UpdateDisplay also calls this directly so the
		/// countdown is filled at once.
		/// </summary>
		protected override void Update()
		{
			if (this.charaData == null)
			{
				return;
			}
			this.UpdateWatchCondition();
			this.UpdateWatchEventCondition();
		}

		/// <summary>
		/// Remaining time is conditionRecoveryTime minus the current time, treated as seconds. At
		/// zero or less, it clears the text, hides the image and resets the shared charaData
		/// condition to Normal. Otherwise HighTension uses the limit messages and every other
		/// condition uses the recovery messages. At one hour or more the hours are rounded up, so
		/// 3601 shows 2; below an hour, 125 formats as 2 minutes and 5 seconds.
		/// </summary>
		private void UpdateWatchCondition()
		{
			long num = this.charaData.conditionRecoveryTime - TimeUtility.GetCurrentTime();
			if (num <= 0L)
			{
				this.charaData.condition = DyConst.Condition.Normal;
				this.m_uiRemainTime.text = string.Empty;
				this.m_uiRemainTimeImage.enabled = false;
			}
			else
			{
				int num3 = (int)(num / 60L);
				int num4 = (int)(num % 60L);
				if (this.charaData.condition == DyConst.Condition.HighTension)
				{
					if (3600L <= num)
					{
						this.m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_limit_time_1h_over");
						this.m_uiRemainTime.text = string.Format(this.m_uiRemainTime.text, Mathf.CeilToInt((float)num / 3600f));
					}
					else
					{
						this.m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_limit_time");
						this.m_uiRemainTime.text = string.Format(this.m_uiRemainTime.text, num3, num4);
					}
				}
				else if (3600L <= num)
				{
					this.m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_recover_time_1h_over");
					this.m_uiRemainTime.text = string.Format(this.m_uiRemainTime.text, Mathf.CeilToInt((float)num / 3600f));
				}
				else
				{
					this.m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_recover_time");
					this.m_uiRemainTime.text = string.Format(this.m_uiRemainTime.text, num3, num4);
				}
				this.m_uiRemainTimeImage.enabled = true;
			}
			// The icon is refreshed only when it differs, which also picks up the Normal reset
			// made above.
			if (this.m_uiCondition != null && this.m_uiCondition.GetCondition() != this.condition)
			{
				this.m_uiCondition.SetCondition(this.condition);
			}
		}

		public void UpdateWatchEventCondition()
		{
		}

		/// <summary>
		/// The refresh counter is raised and lowered at once, because this row has nothing to
		/// reload on restart.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			base.AddRefreshCount();
			base.SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// Releases the loaded character icon while the refresh counter is raised.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			base.AddRefreshCount();
			if (null != this.m_uiCharaImage)
			{
				this.m_uiCharaImage.RemoveImage();
			}
			base.SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// Applies to every button part of the row, whatever its category.
		/// </summary>
		public void SetEnableTouch(bool _isEnable)
		{
			if (this.m_btnParts != null)
			{
				for (int i = 0; i < this.m_btnParts.Count; i++)
				{
					this.m_btnParts[i].SetEnableTouch(_isEnable);
				}
			}
		}

		/// <summary>
		/// Pushes all row state to the widgets and skips any that are unassigned. flag marks a
		/// character as unavailable: Exhaustion, Down, or any attendance other than Career.
		/// </summary>
		public void UpdateDisplay()
		{
			bool flag = this.condition == DyConst.Condition.Exhaustion || this.condition == DyConst.Condition.Down || this.attendanceType != DyConst.AttendanceType.Career;
			if (this.m_uiCharaName != null)
			{
				this.m_uiCharaName.text = this.characterName;
			}
			if (this.m_uiCharaImage != null)
			{
				this.m_uiCharaImage.SetCharacterImage(TextureLoader.CharaPackType.IDIcon, this.characterID);
			}
			if (this.m_uiAttendance != null)
			{
				this.m_uiAttendance.uvRect = this.attendUV;
			}
			if (this.m_uiCondition != null)
			{
				this.m_uiCondition.SetCondition(this.condition);
			}
			// The text is cleared first, so with no data Update returns early and the empty text
			// hides the remain-time image below.
			if (this.m_uiRemainTime != null)
			{
				this.m_uiRemainTime.text = string.Empty;
				this.Update();
			}
			if (this.m_uiRemainTimeImage != null)
			{
				if (this.m_uiRemainTime.text == string.Empty)
				{
					this.m_uiRemainTimeImage.enabled = false;
				}
				else
				{
					this.m_uiRemainTimeImage.enabled = true;
				}
			}
			// Selection takes priority over unavailability, so a selected Down character still
			// gets the Select background.
			if (this.m_uiBack != null)
			{
				if (this.isSelect)
				{
					this.m_uiBack.uvRect = this.m_backUVs[1];
				}
				else if (flag)
				{
					this.m_uiBack.uvRect = this.m_backUVs[2];
				}
				else
				{
					this.m_uiBack.uvRect = this.m_backUVs[0];
				}
			}
			if (this.m_btnParts != null)
			{
				// 0 when unselected and 1 when selected, indexing the two-entry select and
				// cure-check UV tables.
				int num = (!this.isSelect) ? 0 : 1;
				for (int i = 0; i < this.m_btnParts.Count; i++)
				{
					BaseMenuBtnParts baseMenuBtnParts = this.m_btnParts[i];
					// The chara button shows only in Patrol mode for an available character, and
					// the multi-cure button only in Cure mode. Button parts of other categories
					// keep their visibility.
					if (baseMenuBtnParts.Category == BaseMenuBtnParts.CategoryType.MemSelChara)
					{
						bool visible = MemberSelectMenuView.Mode.Patrol == this.mode && !flag;
						baseMenuBtnParts.SetVisible(visible);
						baseMenuBtnParts.ForceOffIdle();
						this.m_imgCharaSelect.uvRect = this.m_selectUVs[num];
					}
					else if (baseMenuBtnParts.Category == BaseMenuBtnParts.CategoryType.MemSelCureMulti)
					{
						bool visible2 = MemberSelectMenuView.Mode.Cure == this.mode;
						baseMenuBtnParts.SetVisible(visible2);
						baseMenuBtnParts.ForceOffIdle();
						this.m_imgCheckCureMulti.uvRect = this.m_cureMultiUVs[num];
					}
				}
			}

			// LotteryRate is integer-divided, so 250 shows 2 and any value below 100 shows 0.
			if (null != this.m_vbLotteryUp && null != this.m_numRareDrop)
			{
				this.m_vbLotteryUp.enabled = this.LotteryRate > 0;
				this.m_numRareDrop.SetNumber(this.LotteryRate / 100, false);
			}
		}

		/// <summary>
		/// Each click handler passes characterID to its assigned callback and does nothing when the
		/// callback is null.
		/// </summary>
		public void OnClick_Chara()
		{
			if (this.onClickChara != null)
			{
				this.onClickChara(this.characterID);
			}
		}

		public void OnClick_SingleCure()
		{
			if (this.onClickCureSingle != null)
			{
				this.onClickCureSingle(this.characterID);
			}
		}

		public void OnClick_MultiCure()
		{
			if (this.onClickCureMulti != null)
			{
				this.onClickCureMulti(this.characterID);
			}
		}
	}
}
