/*
 * Holds enemy timing values in a ScriptableObject asset: how long a boss stays before escaping,
 * the wait before appearing and the appear duration. The inspector limits the wait to the range 0
 * to 3.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>敵のデータベース.</summary>
	public class EnemyDatabase : ScriptableObject
	{
		//==============================================
		// 敵データ.
		//==============================================

		public float bossEscapeTime = 30.0f;		// ボスが現れてから逃げ切る時間.
		[Range(0.0f, 3.0f)]
		public float appearedWait = 1.0f;	// 出現Wait.
		public float appearTime = 0.7f;		// 出現時間.
	}
}
