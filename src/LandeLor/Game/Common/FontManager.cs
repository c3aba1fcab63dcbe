/*
 * Exposes an inspector-set FontInfo array by count and by index. The count reports 0 for a null
 * array, but GetFontInfo has no bounds check, so indices must stay within 0..count-1.
 */
using UnityEngine;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// ゲームで使うフォントの一覧(GameManager のプレハブに設定する).
	/// </summary>
	public class FontManager : MonoBehaviour
	{
		/// <summary>フォント情報の一覧.</summary>
		[SerializeField]
		private FontInfo[] m_fontInfoList = new FontInfo[0];

		/// <summary>フォント情報の数.</summary>
		public int GetFontInfoLength
		{
			get { return (m_fontInfoList != null) ? m_fontInfoList.Length : 0; }
		}

		/// <summary>フォント情報の取得.</summary>
		public FontInfo GetFontInfo(int _index)
		{
			return m_fontInfoList[_index];
		}
	}
}
