/*
 * Keeps one shared instance of each enemy fire pattern and hands it out by EnemyFireType. The list
 * order must match the enum's numeric values, because GetFire indexes by the cast value.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	public class ShEnemyFireController
	{
		List<ShEnemyFireObject> mFireList;

		public ShEnemyFireController()
		{
			mFireList = new List<ShEnemyFireObject>();
			mFireList.Add(new ShEnemyFireStraight());
			mFireList.Add(new ShEnemyFireToRandomPlayer());
			mFireList.Add(new ShEnemyFireToLowLifePlayer());
			mFireList.Add(new ShEnemyFireToHighLifePlayer());
		}

		public ShEnemyFireObject GetFire(EnemyFireType fireType)
		{
			return mFireList[(int)fireType];
		}
	}
}
