/*
 * Displays one character row in a member selection menu: name, icon, attendance and condition
 * icons, a countdown until the condition changes, a background variant, select or multi-cure check
 * images, a lottery rate number, two task images and an optionally loaded attached asset.
 * InitializeFromLayout must run first because it builds the UV tables that UpdateDisplay indexes.
 * UpdateDisplay redraws everything from charaData, isSelect, mode and LotteryRate, while Update
 * refreshes the countdown every frame. The attached asset is loaded by a coroutine started on the
 * master view and guarded by a busy flag, which Co_Clear waits on before freeing the asset.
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

namespace LandeLor.Game.Dy.EventCommon
{
	public class EvCmnActivityMemSelectMenuItem : UIObject
	{
		/// <summary>
		/// The order matches m_backUVs: NotSelect is index 0, Select is 1 and Wrong is 2, the
		/// indices that UpdateDisplay picks from.
		/// </summary>
		private enum BackType
		{
			NotSelect,
			Select,
			Wrong
		}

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
		private List<EvCmnActivityMemSelectMenuBtnParts> m_btnParts;

		[SerializeField]
		private ManualNumberDigit m_numRareDrop;

		[SerializeField]
		private RawImageEx m_imgTask1;

		[SerializeField]
		private RawImageEx m_imgTask2;

		/// <summary>
		/// Entry i holds the icon for attendance value i+1, so the value-to-index shift happens in
		/// attendUV.
		/// </summary>
		private Rect[] m_attendanceUVs;

		private Rect[] m_backUVs;

		private Rect[] m_selectUVs;

		private Rect[] m_cureMultiUVs;

		private EvCmnActivityMemSelectMenuView m_master_view;

		private ViewBase m_vbLotteryUp;

		private AbsoluteLayout m_absLytAttachCondIcon;

		private BaseMemAttachUIObject m_attachedCondIcon;

		/// <summary>
		/// True while co_work_update_attach runs. It stops UpdateDisplay from starting a second
		/// load, and Co_Clear waits for it to fall back to false.
		/// </summary>
		private bool m_b_working_update_attach;

		/// <summary>
		/// Needed before UpdateDisplay whenever the attach layout exists, because the attach
		/// coroutine is started on this view.
		/// </summary>
		public EvCmnActivityMemSelectMenuView MasterView
		{
			set
			{
				m_master_view = value;
			}
		}

		public bool isSelect
		{
			get;
			set;
		}

		public EvCmnActivityMemSelectMenuView.Mode mode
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
		/// Looked up again from the shared dictionary on each access, so it reflects later changes.
		/// It is null when that dictionary has no entry for characterID, which is -1 without data.
		/// </summary>
		public EvCmnActivityMemSelectExt.MemSpInfo spInfo
		{
			get
			{
				if (EvCmnActivityMemSelectExt.MemSpInfos.ContainsKey(characterID))
				{
					return EvCmnActivityMemSelectExt.MemSpInfos[characterID];
				}
				return null;
			}
		}

		public int characterID
		{
			get
			{
				if (charaData != null)
				{
					return charaData.id;
				}
				return -1;
			}
		}

		public string characterName
		{
			get
			{
				if (SingletonBehaviour<Database>.Instance != null && SingletonBehaviour<Database>.Instance.chara != null)
				{
					return SingletonBehaviour<Database>.Instance.chara.GetFullName(characterID);
				}
				return string.Empty;
			}
		}

		public DyConst.Condition condition
		{
			get
			{
				if (charaData != null)
				{
					return charaData.condition;
				}
				return DyConst.Condition.Normal;
			}
		}

		public DyConst.AttendanceType attendanceType
		{
			get
			{
				if (charaData != null)
				{
					return charaData.attendance;
				}
				return DyConst.AttendanceType.Career;
			}
		}

		/// <summary>
		/// Shifts the enum value down by one to match the table built from names numbered from 01.
		/// For example, value 1 reads index 0.
		/// </summary>
		public Rect attendUV => m_attendanceUVs[(int)(attendanceType - 1)];

		public int LotteryRate
		{
			get;
			set;
		}

		public Action<int> onClickChara
		{
			get;
			set;
		}

		public Action<int> onClickCureSingle
		{
			get;
			set;
		}

		public Action<int> onClickCureMulti
		{
			get;
			set;
		}

		/// <summary>
		/// Fills each UV table by formatting consecutive texture names from 1 upward. For example,
		/// index 0 of the attendance table uses member_list_icon_state_01. The sizes are the
		/// attendance enum count, three backgrounds, and two each for select and multi-cure.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			string text = "member_list_icon_state_{0:D2}";
			StringBuilder stringBuilder = new StringBuilder(text.Length + 8);
			m_attendanceUVs = new Rect[Utility.EnumCount<DyConst.AttendanceType>()];
			for (int i = 0; i < m_attendanceUVs.Length; i++)
			{
				stringBuilder.Clear();
				stringBuilder.AppendFormat(text, i + 1);
				TexUVData uVData = uvMan.GetUVData(stringBuilder.ToString());
				m_attendanceUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uVData);
			}
			string text2 = "member_list_chara_base_{0:D2}";
			StringBuilder stringBuilder2 = new StringBuilder(text2.Length + 8);
			m_backUVs = new Rect[Utility.EnumCount<BackType>()];
			for (int j = 0; j < m_backUVs.Length; j++)
			{
				stringBuilder2.Clear();
				stringBuilder2.AppendFormat(text2, j + 1);
				TexUVData uVData2 = uvMan.GetUVData(stringBuilder2.ToString());
				m_backUVs[j] = LayoutUGUIUtility.MakeUnityUVRect(uVData2);
			}
			string text3 = "btn_member_list_select{0}";
			StringBuilder stringBuilder3 = new StringBuilder(text3.Length + 8);
			m_selectUVs = new Rect[2];
			for (int k = 0; k < m_selectUVs.Length; k++)
			{
				stringBuilder3.Clear();
				stringBuilder3.AppendFormat(text3, k + 1);
				TexUVData uVData3 = uvMan.GetUVData(stringBuilder3.ToString());
				m_selectUVs[k] = LayoutUGUIUtility.MakeUnityUVRect(uVData3);
			}
			string text4 = "member_check_{0:D2}";
			StringBuilder stringBuilder4 = new StringBuilder(text4.Length + 8);
			m_cureMultiUVs = new Rect[2];
			for (int l = 0; l < m_cureMultiUVs.Length; l++)
			{
				stringBuilder4.Clear();
				stringBuilder4.AppendFormat(text4, l + 1);
				TexUVData uVData4 = uvMan.GetUVData(stringBuilder4.ToString());
				m_cureMultiUVs[l] = LayoutUGUIUtility.MakeUnityUVRect(uVData4);
			}
			// Either lookup may fail, and UpdateDisplay then skips the lottery display or the
			// attached asset.
			m_vbLotteryUp = layout.FindViewByExId("sw_member_list_chara_list_state_present_up");
			m_absLytAttachCondIcon = (layout.FindViewByExId("sw_member_list_chara_list_state_icon_act") as AbsoluteLayout);
			return true;
		}

		protected override void Update()
		{
			if (charaData == null)
			{
				return;
			}
			UpdateWatchCondition();
			UpdateWatchEventCondition();
		}

		private void UpdateWatchCondition()
		{
			// The remaining time is in seconds, since it is divided by 3600 for hours and by 60
			// for minutes.
			long num = charaData.conditionRecoveryTime - TimeUtility.GetCurrentTime();
			if (num <= 0)
			{
				// Once the time has passed, the condition is reset on the shared charaData itself,
				// not only on screen.
				charaData.condition = DyConst.Condition.Normal;
				m_uiRemainTime.text = string.Empty;
				m_uiRemainTimeImage.enabled = false;
			}
			else
			{
				int num2 = Mathf.CeilToInt((float)num / 3600f);
				int num3 = (int)(num / 60);
				int num4 = (int)(num % 60);
				// High tension uses the limit messages and every other condition uses the recovery
				// messages. At 3600 seconds or more the text shows rounded-up hours; for example,
				// 3700 gives 2. Below that it shows minutes and seconds; for example, 125 gives 2
				// and 5.
				if (charaData.condition == DyConst.Condition.HighTension)
				{
					if (3600 <= num)
					{
						m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_limit_time_1h_over");
						m_uiRemainTime.text = string.Format(m_uiRemainTime.text, Mathf.CeilToInt((float)num / 3600f));
					}
					else
					{
						m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_limit_time");
						m_uiRemainTime.text = string.Format(m_uiRemainTime.text, num3, num4);
					}
				}
				else if (3600 <= num)
				{
					m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_recover_time_1h_over");
					m_uiRemainTime.text = string.Format(m_uiRemainTime.text, Mathf.CeilToInt((float)num / 3600f));
				}
				else
				{
					m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_recover_time");
					m_uiRemainTime.text = string.Format(m_uiRemainTime.text, num3, num4);
				}
				m_uiRemainTimeImage.enabled = true;
			}
			// Pushes the condition to the icon only when it differs, which also picks up the reset
			// to Normal above.
			if (m_uiCondition != null && m_uiCondition.GetCondition() != condition)
			{
				m_uiCondition.SetCondition(condition);
			}
		}

		public void UpdateWatchEventCondition()
		{
		}

		/// <summary>
		/// Forwards the touch state to every button part. Nothing happens when the list is null.
		/// </summary>
		public void SetEnableTouch(bool _isEnable)
		{
			if (m_btnParts != null)
			{
				for (int i = 0; i < m_btnParts.Count; i++)
				{
					m_btnParts[i].SetEnableTouch(_isEnable);
				}
			}
		}

		public void UpdateDisplay()
		{
			// The row counts as unavailable when the character is exhausted, down, or has any
			// attendance other than Career.
			bool flag = condition == DyConst.Condition.Exhaustion || condition == DyConst.Condition.Down || attendanceType != DyConst.AttendanceType.Career;
			if (m_uiCharaName != null)
			{
				m_uiCharaName.text = characterName;
			}
			if (m_uiCharaImage != null)
			{
				m_uiCharaImage.SetCharacterImage(TextureLoader.CharaPackType.IDIcon, characterID);
			}
			if (m_uiAttendance != null)
			{
				m_uiAttendance.uvRect = attendUV;
			}
			if (m_uiCondition != null)
			{
				m_uiCondition.SetCondition(condition);
			}
			if (m_uiRemainTime != null)
			{
				// Clears the text, then runs Update to fill in the countdown right away. With no
				// charaData, Update returns early and the text stays empty.
				m_uiRemainTime.text = string.Empty;
				Update();
			}
			if (m_uiRemainTimeImage != null)
			{
				if (m_uiRemainTime.text == string.Empty)
				{
					m_uiRemainTimeImage.enabled = false;
				}
				else
				{
					m_uiRemainTimeImage.enabled = true;
				}
			}
			// A selected row shows the selected background even when it is unavailable.
			if (m_uiBack != null)
			{
				if (isSelect)
				{
					m_uiBack.uvRect = m_backUVs[1];
				}
				else if (flag)
				{
					m_uiBack.uvRect = m_backUVs[2];
				}
				else
				{
					m_uiBack.uvRect = m_backUVs[0];
				}
			}
			if (m_btnParts != null)
			{
				for (int i = 0; i < m_btnParts.Count; i++)
				{
					// Index 1 of the select and multi-cure tables is the selected image, and index
					// 0 is the unselected one.
					int num = (!isSelect) ? 0 : 1;
					EvCmnActivityMemSelectMenuBtnParts evCmnActivityMemSelectMenuBtnParts = m_btnParts[i];
					if (evCmnActivityMemSelectMenuBtnParts.Category == EvCmnActivityMemSelectMenuBtnParts.CategoryType.MemSelChara)
					{
						// The character select button shows only in Active mode and only for an
						// available row.
						bool flag2 = EvCmnActivityMemSelectMenuView.Mode.Active == mode;
						flag2 &= !flag;
						evCmnActivityMemSelectMenuBtnParts.SetVisible(flag2);
						evCmnActivityMemSelectMenuBtnParts.ForceOffIdle();
						m_imgCharaSelect.uvRect = m_selectUVs[num];
					}
					else if (evCmnActivityMemSelectMenuBtnParts.Category == EvCmnActivityMemSelectMenuBtnParts.CategoryType.MemSelCureMulti)
					{
						// The multi-cure check shows only in Cure mode, whether or not the row is
						// available.
						bool visible = EvCmnActivityMemSelectMenuView.Mode.Cure == mode;
						evCmnActivityMemSelectMenuBtnParts.SetVisible(visible);
						evCmnActivityMemSelectMenuBtnParts.ForceOffIdle();
						m_imgCheckCureMulti.uvRect = m_cureMultiUVs[num];
					}
				}
			}
			// The rate is divided by 100 with integer division; for example, 250 displays 2. The
			// view is enabled only for a positive rate.
			if (m_vbLotteryUp != null && null != m_numRareDrop)
			{
				m_vbLotteryUp.enabled = (LotteryRate > 0);
				m_numRareDrop.SetNumber(LotteryRate / 100, false);
			}
			// Each task image is shown only when spInfo names a texture that the layout's UV
			// manager can resolve. Otherwise it is hidden.
			if (null != m_imgTask1)
			{
				TexUVData texUVData = null;
				if (spInfo != null && spInfo.TaskTexName1 != null)
				{
					texUVData = layoutRuntime.UvMan.GetUVData(spInfo.TaskTexName1);
				}
				if (texUVData != null)
				{
					m_imgTask1.uvRect = LayoutUGUIUtility.MakeUnityUVRect(texUVData);
					m_imgTask1.enabled = true;
				}
				else
				{
					m_imgTask1.enabled = false;
				}
			}
			if (null != m_imgTask2)
			{
				TexUVData texUVData2 = null;
				if (spInfo != null && spInfo.TaskTexName2 != null)
				{
					texUVData2 = layoutRuntime.UvMan.GetUVData(spInfo.TaskTexName2);
				}
				if (texUVData2 != null)
				{
					m_imgTask2.uvRect = LayoutUGUIUtility.MakeUnityUVRect(texUVData2);
					m_imgTask2.enabled = true;
				}
				else
				{
					m_imgTask2.enabled = false;
				}
			}
			// The callback clears the busy flag when the coroutine ends, so a later UpdateDisplay
			// can start a new pass.
			if (m_absLytAttachCondIcon != null && !m_b_working_update_attach)
			{
				m_b_working_update_attach = true;
				m_master_view.StartCoroutine(co_work_update_attach(m_master_view, this, delegate
				{
					m_b_working_update_attach = false;
				}));
			}
		}

		/// <summary>
		/// Takes the wanted asset type from spInfo. UNDEFINED removes any attached asset. The same
		/// type is kept without reloading, and a different type is detached before the new prefab
		/// is loaded and parented under the attach layout. The final check compares against spInfo
		/// again, so a change during the load leaves the asset disabled instead of shown.
		/// </summary>
		private static IEnumerator co_work_update_attach(EvCmnActivityMemSelectMenuView _view, EvCmnActivityMemSelectMenuItem _menuItem, Action _end_callback)
		{
			UIAssetManager.Type reqUIAsset = (_menuItem.spInfo != null) ? _menuItem.spInfo.ConditionAttach : UIAssetManager.Type.UNDEFINED;
			if (reqUIAsset == UIAssetManager.Type.UNDEFINED)
			{
				if (null != _menuItem.m_attachedCondIcon)
				{
					yield return _view.StartCoroutine(co_dettach_condicon_uiasset(_menuItem));
				}
			}
			else
			{
				bool loadSkip = false;
				if (null != _menuItem.m_attachedCondIcon)
				{
					if (reqUIAsset == _menuItem.m_attachedCondIcon.GetAssetType())
					{
						loadSkip = true;
					}
					else if (null != _menuItem.m_attachedCondIcon)
					{
						yield return _view.StartCoroutine(co_dettach_condicon_uiasset(_menuItem));
					}
				}
				if (!loadSkip)
				{
					GameObject loadObj = null;
					yield return _view.StartCoroutine(_menuItem.Co_LoadUIObjectPref(reqUIAsset, delegate(GameObject obj)
					{
						loadObj = obj;
					}, true));
					if (null != loadObj)
					{
						BaseMemAttachUIObject memAttachUI = loadObj.GetComponent<BaseMemAttachUIObject>();
						RectTransform rectTransform = _menuItem.layoutRuntime.FindRectTransform(_menuItem.m_absLytAttachCondIcon);
						DyUtility.SetParent(rectTransform, _menuItem.m_absLytAttachCondIcon, loadObj.transform, false);
						_menuItem.m_attachedCondIcon = memAttachUI;
					}
				}
			}
			if (null != _menuItem.m_attachedCondIcon)
			{
				if (_menuItem.spInfo != null && _menuItem.spInfo.ConditionAttach == _menuItem.m_attachedCondIcon.GetAssetType())
				{
					_menuItem.m_attachedCondIcon.EnableUI();
					_menuItem.m_attachedCondIcon.SyncAnim();
				}
				else
				{
					_menuItem.m_attachedCondIcon.DisableUI();
				}
			}
			if (_end_callback != null)
			{
				_end_callback();
			}
		}

		/// <summary>
		/// Disables the asset, waits for the asset manager to free the prefab, and only then clears
		/// the reference. Nothing happens when the item or the asset is missing.
		/// </summary>
		private static IEnumerator co_dettach_condicon_uiasset(EvCmnActivityMemSelectMenuItem _menuItem)
		{
			if (null != _menuItem && null != _menuItem.m_attachedCondIcon)
			{
				_menuItem.m_attachedCondIcon.DisableUI();
				yield return SingletonBehaviour<GameAssetManager>.Instance.StartCoroutine(_menuItem.Co_FreePrefab(_menuItem.m_attachedCondIcon.GetAssetType(), _menuItem.m_attachedCondIcon.gameObject));
				_menuItem.m_attachedCondIcon = null;
			}
		}

		/// <summary>
		/// Raises and lowers the refresh count with no work in between.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// Keeps the refresh count raised for the whole clear. It waits at least one frame and
		/// until any attach pass ends, so the prefab is not freed while it is still being loaded or
		/// parented.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			if (null != m_uiCharaImage)
			{
				m_uiCharaImage.RemoveImage();
			}
			do
			{
				yield return null;
			}
			while (m_b_working_update_attach);
			if (null != m_attachedCondIcon)
			{
				yield return StartCoroutine(Co_FreePrefab(m_attachedCondIcon.GetAssetType(), m_attachedCondIcon.gameObject));
				m_attachedCondIcon = null;
			}
			SubRefreshCount();
		}

		/// <summary>
		/// Passes the click to the nearest parent menu component. The click is dropped when there
		/// is none.
		/// </summary>
		public void OnClick_Execute(EvCmnActivityMemSelectMenuBtnParts.CategoryType _cate, int _index = -1)
		{
			EvCmnActivityMemSelectMenu parentComponent = LayoutUGUIUtility.GetParentComponent<EvCmnActivityMemSelectMenu>(base.transform);
			if (null != parentComponent)
			{
				parentComponent.OnClick_Execute(_cate, _index);
			}
		}
	}
}
