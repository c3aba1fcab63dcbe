namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 停止弾.
	/// </summary>
	public class ShBulletObjectEnemy_Stop : ShBulletObjectEnemy
	{
		//=====================================================
		// public function
		//=====================================================
		/// <summary>
		/// 生成.
		/// </summary>
		public override void Create()
		{
			base.Create();
			mStopTimer = new ShDemoTimer();
			mSpeedTimer = new ShDemoTimer();
			mMoveAction = Move_Stay;
		}

		protected override bool DoUpdateBegin()
		{
			return	base.DoUpdateBegin();
		}

		protected override bool DoUpdateMain()
		{
			UpdateMoveAction();
			base.DoUpdateMain();
			return	false;
		}

		/// <summary>
		/// 移動行為の実行.
		/// </summary>
		protected void UpdateMoveAction()
		{
			mMoveAction();
		}

		/// <summary>
		/// 止まっているとき.
		/// </summary>
		private void Move_Stay()
		{
		}

		/// <summary>
		/// 移動開始中.
		/// </summary>
		private void Move_On()
		{
			currentSpeed = UnityEngine.Mathf.Lerp(0, initialSpeed, mSpeedTimer.ElapsedRate01());
			if (false == mSpeedTimer.IsElapsed())
			{
				return;
			}

			mMoveAction = Move_Stay;
		}

		/// <summary>
		/// 移動終了中.
		/// </summary>
		private void Move_Off()
		{
			currentSpeed = UnityEngine.Mathf.Lerp(initialSpeed, 0, mSpeedTimer.ElapsedRate01());
			if (false == mStopTimer.IsElapsed() )
			{
				return;
			}

			mSpeedTimer.Begin(accelTime);
			mMoveAction = Move_On;
		}

		/// <summary>
		/// 止まる処理開始.
		/// </summary>
		public void BeginStop()
		{
			mStopTimer.Begin(stopTime);
			mSpeedTimer.Begin(accelTime);
			mMoveAction = Move_Off;
		}

		/// <summary>
		/// 停止しているかどうか取得する.
		/// </summary>
		/// <returns><c>true</c>, if stopping was ised, <c>false</c> otherwise.</returns>
		protected bool IsStopping()
		{
			if (mMoveAction != Move_Stay)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 殺す.
		/// </summary>
		public override void Kill()
		{
			LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(FxID.EnemyBullet_Destroy, position, false );

			base.Kill();
		}

		//=====================================================
		// public variable
		//=====================================================
		/// <summary>
		/// 停止時間.
		/// </summary>
		public float stopTime = 2;

		/// <summary>
		/// 速度変化時間.
		/// </summary>
		public float accelTime = 0.30f;

		//=====================================================
		// private variable
		//=====================================================

		/// <summary>
		/// 停止カウンター.
		/// </summary>
		private ShDemoTimer				mStopTimer		= null;
	
		/// <summary>
		/// 速度変化カウンター.
		/// </summary>
		private ShDemoTimer				mSpeedTimer		= null;

		/// <summary>
		/// 移動のデリゲート.
		/// </summary>
		private System.Action	mMoveAction		= null;
	}
}
