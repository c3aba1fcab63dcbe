/*
 * Inspector-set container pairing a set of enemy objects with one action-path animator.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	// 敵の動作経路管理クラス
	public class ShEnemyAsset : MonoBehaviour
	{
		public ShEnemyObject[] enemyObjects;
		public ShEnemyActionPathAnimator actionPath;
	}
}
