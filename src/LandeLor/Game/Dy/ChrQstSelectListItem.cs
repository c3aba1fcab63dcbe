/*
 * One recycled row of the character list. InitializeFromLayout builds a table of 21 button UV
 * rects indexed by character id, and UpdateDisplay applies the row's CharaId, UnlockedFlag and
 * NewFlag to the images, the button and the "new" marker. Co_Restart loads a CmnNewItem prefab and
 * parents it under the marker view, and Co_Clear frees it. A click travels from
 * ChrQstSelectBtnParts through OnClickQstSelectBtn to the parent ChrQstSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class ChrQstSelectListItem : UIObject
	{
		[SerializeField]
		public ChrQstSelectBtnParts		m_exeButton;
		[SerializeField]
		private RawImageEx	m_imgBtn;
		[SerializeField]
		private RawImageEx	m_imgLockBtn;

		public System.Action<int>		OnClickExeButton			{ get; set; }
		public int						CharaId						{ get; set; }
		public bool						NewFlag						{ get; set; }
		public bool						UnlockedFlag				{ get; set; }

		private UnityEngine.Rect[]		m_charaUVs;
		private LanbeTix.Gfx.ViewBase m_vbNew;
		private CmnNewItem		m_CmnNewItem;
		
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			
			// ボタン用UV
			m_charaUVs = new Rect[21];
			for(int i = 0; i < m_charaUVs.Length; i++) {
				var texUVData = uvMan.GetUVData(string.Format("ch_btn_{0:D4}", i));
				if(texUVData != null) {
					m_charaUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUVData);
				}else{
					m_charaUVs[i] = new Rect(0f,0f,0f,0f);
				}
			}

			m_animInOutAbs = layout.FindViewByExId("root_chara_btn_sclobj_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();
			m_vbNew = layout.FindViewByExId("root_chara_btn_sclobj_new");
			

			return(true);
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			m_animInOutAbs.StartAllAnimDefault();
			yield return StartCoroutine( Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem,delegate(GameObject loadObj){
				m_CmnNewItem = loadObj.GetComponent<CmnNewItem>();
			}, true));
			RectTransform parentRt = layoutRuntime.FindRectTransform(m_vbNew);
			// Depends on Co_LoadUIObjectPref having set m_CmnNewItem through its callback before
			// this line runs.
			DyUtility.SetParent(parentRt, m_vbNew as AbsoluteLayout,  m_CmnNewItem.transform, false);			
			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			if(null != m_CmnNewItem){
				yield return StartCoroutine( Co_FreePrefab(UIAssetManager.Type.CmnNewItem,m_CmnNewItem.gameObject));
				m_CmnNewItem = null;
			}
			SubRefreshCount();
		}

		public void UpdateDisplay()
		{
			if(null != m_exeButton) {
				// Locked rows stay untouchable and show the impossible-touch state; unlocked rows
				// are reset to OffIdle so a recycled row does not keep an earlier press state.
				m_exeButton.SetEnableTouch(UnlockedFlag);
				if(UnlockedFlag) {
					m_exeButton.ForceOffIdle();
				}else{
					m_exeButton.SetImpossibleTouch();
				}
			}
			if(null != m_imgBtn) {
				// CharaId indexes the 21-entry UV table, so it must be between 0 and 20.
				m_imgBtn.uvRect = m_charaUVs[CharaId];
			}
			if(null != m_imgLockBtn) {
				m_imgLockBtn.uvRect = m_charaUVs[CharaId];
			}
			m_vbNew.enabled = NewFlag;
		}

		public void OnClickQstSelectBtn()
		{
			// Finds the owning menu through the transform parents, so this item must sit under a
			// ChrQstSelect.
			ChrQstSelect menu = LayoutUGUIUtility.GetParentComponent<ChrQstSelect>(this.transform);
			menu.OnClickButton(CharaId);
		}
	}
}
