/*
 * Stores, as a ScriptableObject asset, a default font, two materials and a list of alternative
 * fonts; GetFont with a name picks a list entry by name, falling back to the default.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
	public class UGuiImgFontSetting : ScriptableObject
	{
		[Header("フォントデータ指定")]
		public Font m_Font;
		[Header("乗算Material")]
		public Material m_MulMaterial;
		[Header("加算Material(未使用・・・)")]
		public Material m_AddMaterial;
		[Header("フォントグループリスト指定")]
		public List<Font> m_FontList;

		//=========================================================================================
		//=========================================================================================
		//フォントテクスチャ参照
		//=========================================================================================
		public Font GetFont()
		{
			return m_Font;
		}

		//=========================================================================================
		//フォント取得
		//=========================================================================================
		public Font GetFont(string _name)
		{
			Font font = GetFont();
			// A null list or a null name skips the search, so m_Font is returned.
			if(m_FontList != null && _name != null)
			{
				for(int i=0;i < m_FontList.Count; i++)
				{
					// The first match wins, so with duplicate names the earliest entry is used; no
					// match keeps the default.
					if(m_FontList[i].name.CompareTo(_name) == 0)
					{
						font = m_FontList[i];
						break;
					}
				}
			}

			return font;
		}
		//=========================================================================================
	}
}
