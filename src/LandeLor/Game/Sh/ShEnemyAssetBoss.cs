/*
 * Inspector-set data for a boss: its enemy object, cut-in prefab and script, effect object and a
 * demo id.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShEnemyAssetBoss : MonoBehaviour
	{
		public ShEnemyObject enemyObject;
		// ボスカットインプレハブ
		public GameObject bsapCutScene;
		// ボスカットインスクリプトアセット
		public TextAsset bsapScript;
		// エフェクトオブジェクト
		public GameObject fxMdl;
		// NowPrinting用ID
		public int bsatDemoId;
	}
}
