/*
 * Asset-editable limits the minigame reads: time limit, gauge cap, retries and eats needed for
 * success.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	[CreateAssetMenu (fileName = "DyActiveMaidCafeSetting",menuName = "Create DyActiveMaidCafeSetting")]
	public class DyActiveMaidCafeSetting : ScriptableObject
	{
		public int maxTime = 99;
		public float stressGaugeMax = 100;

		public int retryCount = 2;
		public int successCount = 1;
	}
}
