/*
 * Precomputes five UV rectangles from m_texFormat and shows a character by choosing one with id
 * modulo 5. The names are numbered from 0, or from 1 when m_type is ID. SetEnable and GetEnable
 * toggle and read the image component directly.
 */
using System.Text;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>キャラクターアイコン.</summary>
	public class CharacterIcon : LayoutUGUIScriptBase
	{
		public enum Type
		{
			Mini,//! ミニチュア画像.
			Square,//! 正方形.
			ID,//! ID.
		}
		#region Define field.

		/// <summary>画像.</summary>
		[SerializeField]
		private RawImageEx m_iconImage = null;

		/// <summary>画像矩形情報.</summary>
		private Rect[] m_iconUVRects = null;

		/// <summary>タイプ.</summary>
		[SerializeField]
		private Type m_type = Type.Square;
		#endregion // Define field.


		[SerializeField]
		private string m_texFormat = string.Empty;


		#region LayoutUGUIScriptBase
		/// <summary>初期化.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// The table is built only once. Later layout initializations keep the existing rects.
			if (m_iconUVRects == null)
			{
				StringBuilder buffer = new StringBuilder(m_texFormat.Length + 8);
				m_iconUVRects = new Rect[5];
				for (int i = 0; i < m_iconUVRects.Length; i++)
				{
					buffer.Clear();
					// With Type.ID, slot 0 is formatted with 1 and slot 4 with 5. Mini and Square
					// use 0 through 4.
					buffer.AppendFormat(m_texFormat, i + (m_type == Type.ID ? 1 : 0));
					TexUVData uv = uvMan.GetUVData(buffer.ToString());
					m_iconUVRects[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
				}			
			}

			return true;
		}
		#endregion // LayoutUGUIScriptBase

		#region Method
		/// <summary>非表示のセットと解除.</summary>
		public void SetEnable(bool isEnable)
		{
			if (m_iconImage != null)
			{
				m_iconImage.enabled = isEnable;
			}
		}

		/// <summary>非表示の確認.</summary>
		public bool GetEnable()
		{
			if (m_iconImage != null)
			{
				return m_iconImage.enabled;
			}

			return false;
		}
		#endregion // Method

		/// <summary>キャラクターをセットする</summary>
		public void SetCharacter(int id)
		{
			if (m_iconImage == null)
			{
				return;
			}

			if (m_iconUVRects == null)
			{
				return;
			}

			if (id != -1)
			{
				// Ids wrap around the five slots: id 7 uses slot 2. An id of -1 leaves the current
				// image as it is.
				m_iconImage.uvRect = m_iconUVRects[id % 5];
			}
		}
	}
}
