using System;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// スクロールに並べるアイテムの元データ。
	/// </summary>
	/// <remarks>
	/// UnlimitedScroll / UnuniformUnlimitedScroll が assetID のプレファブを itemNum ライン分 (1ライン numPerLine 個) 生成して使い回す。
	/// </remarks>
	[Serializable]
	public class ScrollItemData
	{
		/// <summary>
		/// アイテムの種類ID (onUpdateItem の第1引数)。
		/// </summary>
		public int id = 0;

		/// <summary>
		/// アイテムのプレファブ。
		/// </summary>
		public UIAssetManager.Type assetID = UIAssetManager.Type.UNDEFINED;

		/// <summary>
		/// 生成するライン数。
		/// </summary>
		public int itemNum = 1;

		/// <summary>
		/// 1ラインに並べるアイテム数。
		/// </summary>
		public int numPerLine = 1;

		/// <summary>
		/// アイテム1個のサイズ (生成時にアイテムから取る)。
		/// </summary>
		[NonSerialized]
		public Vector2 size = Vector2.zero;
	}
}
