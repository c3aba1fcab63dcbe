/*
 * Age setting row that looks up one UV rect per age type when the layout is set up. UpdateDisplay
 * shows the rect indexed by AgeType on the image. Presses arrive through OnClick_Age from
 * CnfgAgeListItemBtnParts and are passed on to onClickAge if it is set.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	public class CnfgAgeListItem : UIObject {
		[SerializeField]
		private List<CnfgAgeListItemBtnParts> m_btnParts;
		[SerializeField]
		private RawImageEx m_AgeTypeImage;

		private Rect[] m_AgeTypeUVs;

		public System.Action onClickAge { get; set; }

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// The array index is the age type. Types 0 and 1 share the same image, and valid
			// AgeType values are 0 to 3.
			string[] uvNames = new string[] { 
				"config_age_txt_01",
				"config_age_txt_01",
				"config_age_txt_02",
				"config_age_txt_03",
			};
			int uvCount = uvNames.Length;
			m_AgeTypeUVs = new Rect[uvCount];
			for (int i = 0; i < m_AgeTypeUVs.Length; ++i) {
				TexUVData uvd = uvMan.GetUVData(uvNames[i].ToString());
				m_AgeTypeUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvd);
			}
			return true;
		}

		public int AgeType { get; set; }

		public Rect ageTypeUV
		{
			get {
				// Requires InitializeFromLayout to have run; an AgeType outside 0 to 3 throws
				// IndexOutOfRangeException.
				return m_AgeTypeUVs[AgeType];
			}
		}

		public void UpdateDisplay()
		{
			if (m_AgeTypeImage != null) {
				m_AgeTypeImage.uvRect = ageTypeUV;
			}
		}

		public void OnClick_Age()
		{
			if (onClickAge != null) {
				onClickAge();
			}
		}
	}
}
