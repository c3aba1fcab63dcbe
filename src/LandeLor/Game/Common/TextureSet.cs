using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// UIリソースのテクスチャセット(テクスチャと名前).
	/// </summary>
	[Serializable]
	public class TextureSet
	{
		/// <summary>名前.</summary>
		public string name;

		/// <summary>テクスチャ.</summary>
		public Texture texture;
	}
}
