namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 麻痺弾.
	/// </summary>
	public class ShBulletObjectEnemy_Paralyze : ShBulletObjectEnemy
	{
		//=====================================================
		// public function
		//=====================================================

		/// <summary>
		/// アロケート.
		/// </summary>
		public override void Alloc()
		{
			base.Alloc ();
		}

		/// <summary>
		/// 準備出来たとき.
		/// </summary>
		public override void Ready()
		{
			mFxMuzzle = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(m_muzzlePrefab, position, 0.0f, true, false );
		}

		//=====================================================
		// protected function
		//=====================================================

		/// <summary>
		/// 全体の更新.
		/// </summary>
		protected override bool DoUpdateBegin()
		{
			return mFxMuzzle.isEnd;
		}

		//=====================================================
		// private variable
		//=====================================================

		/// <summary>
		/// 射撃攻撃.
		/// </summary>
		[UnityEngine.SerializeField]
		private ShFxObject			m_muzzlePrefab;

		/// <summary>
		/// マズル.
		/// </summary>
		private ShFxObject			mFxMuzzle		= null;

		/// <summary>
		/// 更新.
		/// </summary>
		private System.Func<bool>	mUpdate			= null;
	}
}
