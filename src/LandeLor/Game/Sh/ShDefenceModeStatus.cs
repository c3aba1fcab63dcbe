/*
 * Tracks defence-mode life. Each enemy that overruns subtracts its schoolDamage, mirrors that
 * damage on the UI gauge, and sets failured once life reaches zero.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShDefenceModeStatus
	{
		public ShDefenceModeStatus() {
			this.enabled = false;
			SetLife(0);
		}

		/// <summary>
		/// ディフェンスモードが有効か否か
		/// </summary>
		public bool enabled
		{
			get;
			set;
		}
		public bool failured
		{
			get;
			private set;
		}
		public int life
		{
			get;
			private set;
		}
		public int initialLife
		{
			get;
			private set;
		}

		//! ライフの初設定
		public void SetLife(int _initialLife)
		{
			// Also clears failured, so calling it restarts a failed run.
			this.life = _initialLife;
			this.initialLife = _initialLife;
			this.failured = false;
		}

		public void Overrun(ShEnemyObject _enemy)
		{
			if(!enabled) return;
			if (failured) return;

			float l = (float)life;
			var damage = _enemy.enemyDB.schoolDamage;
	        l -= damage;

	        LanbeTix.SingletonBehaviour<ShUIController>.Instance.SubtractDefenceGauge(damage);
	        // Life is clamped at 0 and truncated to an int: 10 with damage 12 gives 0 and fails.
	        // The gauge receives the unclamped damage.
	        l = Mathf.Max(l, 0.0f);
			this.life  = (int)l;
			if( 0 >= life)
			{
				failured = true;
			}
		}
	}
}
