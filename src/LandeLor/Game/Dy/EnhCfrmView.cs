/*
 * Shows the enhancement confirmation screen: the equipment before and after, a status panel, a
 * scrolling list of required materials and a title image that differs between grade-up and
 * version-up. Co_Restart loads the shared equipment status prefab and then initialises the scroll,
 * and Co_Clear releases both. Co_Refresh needs that prefab already loaded: it reads the selected
 * and result equipment and the owned materials from an EnhTempDatabase, builds the needed-material
 * list and updates the status panel. OnUpdateItem fills one material row GameObject for a data
 * index, and clicks are passed on through the three Action properties, which do nothing when
 * unset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class EnhCfrmView : UIObject
	{
		[SerializeField] private RectTransform m_attachEquipStatus;
		[SerializeField] private UnlimitedScroll m_scroll;
		[SerializeField] private LoadImageIcon m_prevImage;
		[SerializeField] private LoadImageIcon m_nextImage;
		[SerializeField] private RawImageEx m_uiResultMessage;
		[SerializeField] private List<EnhCfrmViewBtnParts> m_buttonPartsList;

		private CmnEquipStatusItem m_equipStatus;
		/// <summary>
		/// Each pair is a material ID (Key) and the quantity needed (Value). It is rebuilt on every
		/// refresh, and OnUpdateItem reads it by row index.
		/// </summary>
		private List<KeyValuePair<int, int>> m_needMatDataList = new List<KeyValuePair<int, int>>();
		private List<EnhMaterialItem> m_materialItemList = new List<EnhMaterialItem>();
		private NetOwnEquipData m_equipData;
		private EquipLvData m_prevEquipData;
		private EquipLvData m_nextEquipData;
		/// <summary>
		/// Stays null until the first Co_Refresh creates it, so GetHaveMaterialQuantity only works
		/// after a refresh.
		/// </summary>
		private List<ItemOwnData> m_ownMatDataList;
		/// <summary>
		/// Index 0 holds the version-up title and index 1 the grade-up title, as Co_Refresh picks
		/// them.
		/// </summary>
		private Rect[] m_resultMessageUVs;

		/// <summary>
		/// Co_Refresh has no yield before its end, so it finishes within its first step and this
		/// flag is already false again when Refresh returns.
		/// </summary>
		private bool m_isRefreshing;

		public Action onClickExecute { get; set; }
		public Action<int, int> onClickDetailFinisher { get; set; }
		public Action<int, int> onClickDetailTraining { get; set; }

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Uses the decide-button layout node as the in/out animation target. The cast gives
			// null if that node is not an AbsoluteLayout.
			m_animInOutAbs = layout.FindViewByExId("root_1_enhance_btn_decide") as AbsoluteLayout;

			string uvFormat = "enh_base_pic{0}_title";
			StringBuilder uvName = new StringBuilder(uvFormat.Length + 8);
			m_resultMessageUVs = new Rect[2];
			for (int i = 0; i < m_resultMessageUVs.Length; ++i)
			{
				uvName.Clear();
				// The i + 2 offset builds "enh_base_pic2_title" for index 0 and
				// "enh_base_pic3_title" for index 1.
				uvName.AppendFormat(uvFormat, i + 2);
				TexUVData uvd = uvMan.GetUVData(uvName.ToString());
				// A missing UV entry becomes a zero-size rect, so the title shows nothing instead
				// of failing.
				if (uvd != null) { m_resultMessageUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvd); }
				else { m_resultMessageUVs[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f); }
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// The status prefab load is awaited before the scroll initialises, so both are ready
			// when the count is decremented.
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupEquipStatus());
			yield return StartCoroutine(Co_SetupScroll());

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_equipStatus != null)
			{
				// Returns the status prefab to the asset manager and drops the reference, so the
				// next Co_Restart loads a fresh one.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnEquipStatusItem, m_equipStatus.gameObject));
				m_equipStatus = null;
			}

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		#region Setup
		private IEnumerator Co_SetupEquipStatus()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnEquipStatusItem, (loadObj) =>
			{
				m_equipStatus = loadObj.GetComponent<CmnEquipStatusItem>();
			}, true));
			// Relies on the load callback having set m_equipStatus before the awaited coroutine
			// returns.
			m_equipStatus.onClickDetailFinisher = OnClick_DetailFinisher;
			m_equipStatus.onClickDetailTraining = OnClick_DetailTraining;

			AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachEquipStatus) as AbsoluteLayout;
			// Reparents the status panel under the layout node found for the attach anchor.
			DyUtility.SetParent(m_attachEquipStatus.transform, attachAbs, m_equipStatus.transform, false);
		}

		private IEnumerator Co_SetupScroll()
		{
			yield return StartCoroutine(m_scroll.Co_Initialize());
		}
		#endregion

		public bool isRefreshing { get { return m_isRefreshing; } }

		public void Refresh(EnhTempDatabase tempDatabase)
		{
			StartCoroutine(Co_Refresh(tempDatabase));
		}

		public IEnumerator Co_Refresh(EnhTempDatabase tempDatabase)
		{
			m_isRefreshing = true;

			// Prev is the current level entry. Next is the result: the grade-up target, or the
			// same item at version + 1.
			m_prevEquipData = tempDatabase.GetSelectEquipData();
			m_nextEquipData = tempDatabase.GetResultEquipData();

			if (m_ownMatDataList == null) { m_ownMatDataList = new List<ItemOwnData>(); }
			m_ownMatDataList.Clear();
			// Copies the entries into this view's own list, so later additions to the database
			// list do not change the rows until the next refresh.
			m_ownMatDataList.AddRange(tempDatabase.materialItemList);

			m_needMatDataList.Clear();
			// Grade-up equipment takes its costs from the grade-up material table; all other
			// equipment uses the version-up table.
			if (m_prevEquipData.isGradeUp)
			{
				for (int i = 0; i < m_prevEquipData.nextGradeMaterialsNum; ++i)
				{
					int needMatQuantity = 0;
					int matID = m_prevEquipData.GetGradeUpMaterial(i, out needMatQuantity);
					m_needMatDataList.Add(new KeyValuePair<int, int>(matID, needMatQuantity));
				}
			}
			else
			{
				for (int i = 0; i < m_prevEquipData.nextVersionMaterialsNum; ++i)
				{
					int needMatQuantity = 0;
					int matID = m_prevEquipData.GetVersionUpMaterial(i, out needMatQuantity);
					m_needMatDataList.Add(new KeyValuePair<int, int>(matID, needMatQuantity));
				}
			}

			Vector2 size = m_scroll.GetItemSize();
			// Rows hold two materials each. For example, 5 materials give CeilToInt(2.5) = 3 rows,
			// so the height is 3 × the item height; with no materials the height becomes 0.
			size.y *= Mathf.CeilToInt(m_needMatDataList.Count / 2.0f);
			m_scroll.UpdateContentSize(size);

			m_prevImage.SetItemImage(m_prevEquipData.id, (int)m_prevEquipData.version);
			m_nextImage.SetItemImage(m_nextEquipData.id, (int)m_nextEquipData.version);

			m_equipStatus.useType = (m_prevEquipData.isGradeUp) ? CmnEquipStatusItem.UseType.GradeUp : CmnEquipStatusItem.UseType.VersionUp;
			m_equipStatus.equipData = m_prevEquipData;
			m_equipStatus.nextEquipData = m_nextEquipData;
			m_equipStatus.UpdateDisplay();

			if (m_uiResultMessage != null && m_resultMessageUVs != null)
			{
				int uvIdx = 0;
				// Index 1 is used for grade-up and index 0 otherwise.
				if(m_equipStatus.useType == CmnEquipStatusItem.UseType.GradeUp) { uvIdx = 1; }
				m_uiResultMessage.uvRect = m_resultMessageUVs[uvIdx];
			}

			m_isRefreshing = false;
			yield break;
		}

		/// <summary>
		/// Changes only the Decide parts. When impossible, touch is disabled and the impossible
		/// visual is shown; otherwise touch is enabled and the button is forced back to OffIdle.
		/// </summary>
		public void SetImpossibleDecideButton(bool _isImp)
		{
			for (int i = 0; i < m_buttonPartsList.Count; ++i)
			{
				EnhCfrmViewBtnParts btnParts = m_buttonPartsList[i];
				if (btnParts.partsType != EnhCfrmViewBtnParts.PartsType.Decide) { continue; }
				btnParts.SetEnableTouch(!_isImp);

				if (_isImp) { btnParts.SetImpossibleTouch(); }
				else { btnParts.ForceOffIdle(); }
			}
		}

		/// <summary>
		/// Linear search that returns the first entry with a matching ID. A material the player
		/// does not own gives 0.
		/// </summary>
		private int GetHaveMaterialQuantity(int matID)
		{
			for (int i = 0; i < m_ownMatDataList.Count; ++i)
			{
				if ((int)m_ownMatDataList[i].id == matID) { return m_ownMatDataList[i].quantity; }
			}
			return 0;
		}

		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// Hides rows whose index falls outside the list, including negative indexes, so spare
			// rows show nothing.
			go.SetActive(m_needMatDataList != null && 0 <= dataIndex && dataIndex < m_needMatDataList.Count);
			if (go.activeSelf)
			{
				KeyValuePair<int, int> source = m_needMatDataList[dataIndex];
				// The owned count is looked up again each time a row is updated, using the list
				// copied at the last refresh.
				int quantity = GetHaveMaterialQuantity(source.Key);

				var curItem = go.GetComponent<EnhMaterialItem>();
				curItem.materialID = source.Key;
				curItem.haveQuantity = quantity;
				curItem.needQuantity = source.Value;
				curItem.UpdateDisplay();
			}
		}

		public void OnClick_Execute()
		{
			if (onClickExecute != null) { onClickExecute(); }
		}

		public void OnClick_DetailFinisher(int _skillID, int _skillLv)
		{
			if (onClickDetailFinisher != null) { onClickDetailFinisher(_skillID, _skillLv); }
		}

		public void OnClick_DetailTraining(int _trainingID, int _trainingLv)
		{
			if (onClickDetailTraining != null) { onClickDetailTraining(_trainingID, _trainingLv); }
		}
	}
}
