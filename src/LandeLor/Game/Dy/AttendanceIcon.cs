/*
 * Builds a table of icon UV rectangles, one per attendance type, and shows a type by switching the
 * raw image's uvRect to its entry. InitializeFromLayout fills the table by formatting m_texFormat
 * with a 1-based number for each slot and looking that name up in the UV manager. It also finds
 * this icon's view under the parent layout runtime, which isEnabled then toggles. Until
 * InitializeFromLayout has run, SetAttendance and isEnabled do nothing.
 */
using System.Text;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary> 出席アイコン</summary>
	public class AttendanceIcon : LayoutUGUIScriptBase
	{
		#region Define field.

		/// <summary>画像.</summary>
		[SerializeField]
		private RawImageEx m_iconImage = null;

		/// <summary>ビュー</summary>
		private ViewBase m_view;

		/// <summary>画像矩形情報.</summary>
		private Rect[] m_iconUVRects;

		/// <summary>テクスチャフォーマット.</summary>
		[SerializeField]
		private string m_texFormat = string.Empty;
		#endregion // Define field.

		#region LayoutUGUIScriptBase
		/// <summary>初期化.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			StringBuilder buffer = new StringBuilder(m_texFormat.Length + 8);
			// The table has one slot per AttendanceType value. Slot 0 is formatted with 1, slot 1
			// with 2, and so on.
			m_iconUVRects = new Rect[Utility.EnumCount<DyConst.AttendanceType>()];
			for (int i = 0; i < m_iconUVRects.Length; i++)
			{
				buffer.Clear();
				buffer.AppendFormat(m_texFormat, i + 1);
				TexUVData uv = uvMan.GetUVData(buffer.ToString());
				if (uv != null)
				{
					m_iconUVRects[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
				}
				else
				{
					// A name with no UV data gets an empty rect, so that type shows nothing
					// instead of throwing.
					m_iconUVRects[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}

			LayoutUGUIRuntime parent = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
			// While m_view is null, setting isEnabled has no effect and getting it returns false.
			m_view = parent.FindViewBase(transform as RectTransform);

			return true;
		}
		#endregion // LayoutUGUIScriptBase

		#region Method
		/// <summary>有効を切り替える</summary>
		public bool isEnabled
		{
			set
			{
				if (m_view != null)
				{
					m_view.enabled = value;
				}
			}
			get
			{
				if (m_view != null)
				{
					return m_view.enabled;
				}
				return false;
			}
		}

		/// <summary>出席種別をセットする</summary>
		public void SetAttendance(DyConst.AttendanceType _type)
		{
			if (m_iconImage == null)
			{
				return;
			}

			if (m_iconUVRects == null)
			{
				return;
			}

			// Type values are 1-based to match the i + 1 used when building the table, so value 1
			// maps to slot 0. Value 0, or any value past the table, leaves the current uvRect
			// unchanged.
			int index = (int)_type - 1;
			if (0 <= index && index < m_iconUVRects.Length)
			{
				m_iconImage.uvRect = m_iconUVRects[index];
			}
		}
		#endregion

	}
}
