using System;
using UnityEngine;

namespace LandeLor.Game
{
	/// <summary>
	/// テクスチャスクロールの設定.
	/// </summary>
	[Serializable]
	public class ScrollInfo
	{
		/// <summary>1秒あたりのスクロール量(UV).</summary>
		public Vector2 speed = Vector2.zero;
	}
}
