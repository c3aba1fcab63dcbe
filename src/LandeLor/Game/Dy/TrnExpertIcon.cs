/*
 * Shows a training specialty icon by switching the UV rectangle of one image. Setup from the
 * layout builds one rectangle per enum value, and SetType then selects one. InitializeFromLayout
 * must run before SetType or isEnable is used.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// 得意アイコン
	public class TrnExpertIcon : UIObject
	{
		// UI set by inspector
		[SerializeField, Tooltip("RawImageEx")]
		RawImageEx m_uiIamge = null;

		private ViewBase m_view = null;
		private Rect[] m_imageUV = null;

		#region UIObject
		// UIObject
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// ViewBaseを取っておく

			m_view = layoutRuntime.FindViewBase(m_uiIamge.rectTransform);

			// テクスチャを分ける

			int[] uvListIndex = 
			{
				2,
				0,
				1
			};
			// シーン上のアイコンUV名
			string uvNameFormat = "sup_sel_chara_tokui_{0:D2}";
			// Room for the format plus a few digits, so the builder is reused without growing.
			StringBuilder builder = new StringBuilder(uvNameFormat.Length + 8);

			// テクスチャUVをセットアップ
			m_imageUV = new Rect[LanbeTix.Utility.EnumCount<DyConst.TrainingGoodType>()];
			for (int i = 0; i < m_imageUV.Length; i++)
			{
				builder.Clear();
				// For example, i = 0 looks up the name ending in "02", because uvListIndex[0] is 2
				// and the format pads to two digits.
				builder.AppendFormat(uvNameFormat, uvListIndex[i]);
				TexUVData uvData = uvMan.GetUVData(builder.ToString());
				if (uvData != null)
				{
					m_imageUV[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					// A missing UV name gives an empty rectangle instead of failing setup.
					m_imageUV[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}

			return true;
		}
		#endregion

		#region メンバ
		public bool isEnable
		{
			get
			{
				// Uses m_view set in InitializeFromLayout.
				return m_view.enabled;
			}
			set
			{
				m_view.enabled = value;
			}
		}
		#endregion

		#region セット
		// 得意タイプに応じた表示状態
		public void SetType(DyConst.TrainingGoodType _type)
		{
			if (m_imageUV == null)
			{
				return;
			}
			if (m_uiIamge == null)
			{
				return;
			}

			// Type value 1 maps to entry 0. A value of 0, or one past the table, leaves the
			// current image unchanged.
			int index = (int)_type - 1;
			if (0 <= index && index < m_imageUV.Length)
			{
				m_uiIamge.uvRect = m_imageUV[index];
			}
		}
		#endregion
	}
}
