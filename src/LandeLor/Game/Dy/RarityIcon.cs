/*
 * Shows a rarity badge from five UV rects cached from m_texFormat keys numbered 1 to 5. SetRarity
 * subtracts one from the rarity value, so value 1 shows key 1 and value 5 shows key 5. Any other
 * value leaves the current rect.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System.Text;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// レアリティアイコン.
	/// </summary>
	public class RarityIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		[SerializeField]
		private RawImageEx		m_image;
		private UnityEngine.Rect[]	m_rarityUVRects;

		[SerializeField]
		string					m_texFormat	= string.Empty;

		public RarityIcon()
		{
		}

		#region メンバ関数
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			StringBuilder key = new StringBuilder( m_texFormat.Length + 8 );

			m_rarityUVRects = new UnityEngine.Rect[5];

			for (int i = 0; i < m_rarityUVRects.Length; i++)
			{
				key.Clear();
				key.AppendFormat( m_texFormat, i + 1 );

				TexUVData uvData = uvMan.GetUVData( key.ToString() );
				m_rarityUVRects[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData );
			}

			return true;
		}

		/// <summary>
		/// レアリティを設定する.
		/// </summary>
		public void SetRarity( DyConst.Rarity rarity )
		{
			if( m_image == null )		return;
			if( m_rarityUVRects == null )	return;

			// For example, rarity 3 gives index 2, which is the rect from the key formatted with
			// 3; rarity 0 gives -1 and is ignored.
			int idx = (int)rarity - 1;
			if( 0 <= idx && idx < m_rarityUVRects.Length )
			{
				m_image.uvRect = m_rarityUVRects[idx];
			}
		}
		#endregion
	}
}
