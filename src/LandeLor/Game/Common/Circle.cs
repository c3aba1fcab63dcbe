using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 円(当たり判定用).
	/// </summary>
	public class Circle
	{
		/// <summary>中心.</summary>
		public Vector2 c;

		/// <summary>半径.</summary>
		public float radiu;
	}
}
