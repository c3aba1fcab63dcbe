using System;
using UnityEngine;

namespace LandeLor.Game.Menu
{
	/// <summary>
	/// フォント情報(フォントとサイズの倍率). レイアウトの文字表示と FontManager が使う.
	/// </summary>
	[Serializable]
	public class FontInfo
	{
		/// <summary>フォント.</summary>
		public Font font;

		/// <summary>サイズ(倍率).</summary>
		public int size = 1;
	}
}
