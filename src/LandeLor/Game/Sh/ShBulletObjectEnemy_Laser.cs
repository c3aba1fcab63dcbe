namespace LandeLor.Game.Sh
{
	/// <summary>
	/// レーザー弾.
	/// </summary>
	public class ShBulletObjectEnemy_Laser : ShBulletObjectEnemy
	{
		/// <summary>
		/// 開始で使用するオブジェクトのスキーム情報.
		/// </summary>
		[System.Serializable]
		public class ScaleInfo
		{
			public UnityEngine.AnimationCurve	startScaleX;
			public UnityEngine.AnimationCurve	startScaleZ;
			public UnityEngine.AnimationCurve	endScaleX;
			public UnityEngine.AnimationCurve	endScaleZ;
		}

		/// <summary>
		/// 開始1時間.
		/// </summary>
		[UnityEngine.SerializeField]
		private float			start1Time = 1.0f;

		/// <summary>
		/// 開始2時間.
		/// </summary>
		[UnityEngine.SerializeField]
		private float			start2Time = 1.0f;

		/// <summary>
		/// 終了時間.
		/// </summary>
		[UnityEngine.SerializeField]
		private float			endTime = 1.0f;

		/// <summary>
		/// ボディスピード.
		/// </summary>
		[UnityEngine.SerializeField]
		private float			bodySpeed = 5.0f;

		/// <summary>
		/// 開始1.
		/// </summary>
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject	start1	= null;
		/// <summary>
		/// 開始2.
		/// </summary>
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject	start2	= null;
		/// <summary>
		/// ループ.
		/// </summary>
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject	loop	= null;
		/// <summary>
		/// 終了.
		/// </summary>
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject	end		= null;
		/// <summary>
		/// コアスケール情報.
		/// </summary>
		[UnityEngine.SerializeField]
		private ScaleInfo				coreScale	= null;
		/// <summary>
		/// ボディスケール情報.
		/// </summary>
		[UnityEngine.SerializeField]
		private ScaleInfo				bodyScale	= null;

		/// <summary>
		/// 発射に向けてのカウント.
		/// </summary>
		private ShDemoTimer				mTimer			= null;
		/// <summary>
		/// 発射開始スケール.
		/// </summary>
		private UnityEngine.Vector3		mStartScale		= UnityEngine.Vector3.zero;
		/// <summary>
		/// コアのスケール.
		/// </summary>
		private UnityEngine.Vector3		mCoreScale		= UnityEngine.Vector3.zero;
		/// <summary>
		/// ボディのスケール.
		/// </summary>
		private UnityEngine.Vector3		mBodyScale		= UnityEngine.Vector3.zero;
		/// <summary>
		/// ルートコライダー.
		/// </summary>
		private UnityEngine.BoxCollider	mRootCollider	= null;
		/// <summary>
		/// 当たり判定.
		/// </summary>
		private UnityEngine.BoxCollider	mCollider		= null;
		/// <summary>
		/// アクティブオブジェクト.
		/// </summary>
		private UnityEngine.GameObject	mActiveObject	= null;
		/// <summary>
		/// coreのトランスフォーム.
		/// </summary>
		private UnityEngine.Transform	mCoreTform		= null;
		/// <summary>
		/// bodyのトランスフォーム.
		/// </summary>
		private UnityEngine.Transform	mBodyTform		= null;
		/// <summary>
		/// 更新の開始.
		/// </summary>
		private System.Func<bool>		mBeginUpdate	= null;

		public override void Create()
		{
			base.Create();

			mTimer = new ShDemoTimer();

			mStartScale = transform.localScale;

			mRootCollider = GetComponent<UnityEngine.BoxCollider>();

			InitializeTextureScroll();
			InitializeTextureAnimation();
		}

		/// <summary>
		/// テクスチャアニメーション初期化.
		/// </summary>
		private void InitializeTextureAnimation()
		{
			SetupTextureAnimation(start1,start1Time);
			SetupTextureAnimation(start2,start2Time);
			SetupTextureAnimation(end,endTime);
		}

		/// <summary>
		/// テクスチャアニメーション設定.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="time">Time.</param>
		private void SetupTextureAnimation( UnityEngine.GameObject obj, float time )
		{
			ShTexSheetAnimation[] anms = obj.GetComponentsInChildren<ShTexSheetAnimation>();
			for (int i=0; i<anms.Length; i++)
			{
				anms[i].changeTime = time/anms[i].slices;
			}
			
		}

		/// <summary>
		/// テクスチャスクロール初期化.
		/// </summary>
		private void InitializeTextureScroll()
		{
			ShTexScroller[] scrs = GetComponentsInChildren<ShTexScroller>();
			for ( int i=0; i<scrs.Length; i++ )
			{
				scrs[i].scroll.speed = UnityEngine.Vector3.right * bodySpeed;
			}
		}

		/// <summary>
		/// アロケート.
		/// </summary>
		public override void Alloc()
		{
			base.Alloc ();

			mCoreScale.x = mCoreScale.y = mCoreScale.z = 1;
			mBodyScale.x = mBodyScale.y = mBodyScale.z = 1;

			mTimer.Begin(start1Time);

			UpdateEndPosition();

			// 各モデルの初期化
			start2.SetActive(false);
			loop.SetActive(false);
			end.SetActive(false);

			// 開始から
			mActiveObject = null;
			ChangeObject( start1 );
			mBeginUpdate = BeginStart1;

		}

		/// <summary>
		/// 設定パラメータ.
		/// </summary>
		/// <param name="db">Db.</param>
		public override void SetupParameter( LandeLor.Game.Common.DbBulletEnemy db )
		{
			base.SetupParameter(db);

			UpdateEndPosition();
		}

		/// <summary>
		/// 全体の更新.
		/// </summary>
		protected override bool DoUpdateBegin()
		{
			return	mBeginUpdate();
		}

		/// <summary>
		/// 開始.
		/// </summary>
		/// <returns><c>true</c>, if start1 was begined, <c>false</c> otherwise.</returns>
		private bool BeginStart1()
		{
			if ( owner.isDead )
			{
				return true;
			}

			UpdateShotPosition();
			UpdateEndPosition();

			if (mTimer.IsElapsed())
			{
				mTimer.Begin(start2Time);
				ChangeObject( start2 );
				mBeginUpdate = BeginStart2;
			}

			return	false;
		}

		/// <summary>
		/// 開始2.
		/// </summary>
		/// <returns><c>true</c>, if start2 was begined, <c>false</c> otherwise.</returns>
		private bool BeginStart2()
		{
			if ( owner.isDead )
			{
				return true;
			}

			UpdateShotPosition();

			float rate = mTimer.ElapsedRate01();

			mCoreScale.x = coreScale.startScaleX.Evaluate(rate);
			mCoreScale.z = coreScale.startScaleZ.Evaluate(rate);
			mCoreTform.localScale = mCoreScale;

			mBodyScale.x = bodyScale.startScaleX.Evaluate(rate);
			mBodyScale.z = bodyScale.startScaleZ.Evaluate(rate);
			mBodyTform.localScale = mBodyScale;

			UpdateEndPosition();

			if ( mTimer.IsElapsed() )
			{
				ChangeObject( loop );
				return	true;
			}
			return	false;
		}

		/// <summary>
		/// 全体の更新.
		/// </summary>
		protected override bool DoUpdateMain()
		{
			if ( null == mCollider )
			{
				return	true;
			}

			mRootCollider.center =	mCollider.center;
			mRootCollider.size =	mCollider.size;

			if ( owner.isDead )
			{
				return	true;
			}

			UpdateShotPosition();
			UpdateEndPosition();
			return false;
		}

		/// <summary>
		/// 終了前の処理.
		/// </summary>
		protected override void DoUpdatePreEnd()
		{
			ChangeObject( end );
			mTimer.Begin(endTime);
		}

		/// <summary>
		/// 全体の更新.
		/// </summary>
		protected override bool DoUpdateEnd()
		{
			float rate = mTimer.ElapsedRate01();

			mCoreScale.x = coreScale.endScaleX.Evaluate(rate);
			mCoreScale.z = coreScale.endScaleZ.Evaluate(rate);
			mCoreTform.localScale = mCoreScale;

			mBodyScale.x = bodyScale.endScaleX.Evaluate(rate);
			mBodyScale.z = bodyScale.endScaleZ.Evaluate(rate);
			mBodyTform.localScale = mBodyScale;

			if (mTimer.IsElapsed())
			{
				return	true;
			}
			return	false;
		}

		/// <summary>
		/// 終点の更新.
		/// </summary>
		private void UpdateEndPosition()
		{
			UnityEngine.Vector3 dir = transform.localRotation * UnityEngine.Vector3.forward;
			this.endPosition = position + dir * 10.0f;
		}

		/// <summary>
		/// ボディの回転の更新.
		/// </summary>
		private void UpdateBodyRotation()
		{
		}

		/// <summary>
		/// オブジェクトを入れ替える.
		/// </summary>
		/// <param name="next">Next.</param>
		private void ChangeObject(UnityEngine.GameObject next)
		{
			if ( null != mActiveObject )
			{
				mActiveObject.SetActive(false);
			}

			next.SetActive(true);
			mActiveObject = next;
			mCollider = mActiveObject.GetComponentInChildren<UnityEngine.BoxCollider>();
			mCoreTform = next.transform.FindChild("core");
			mBodyTform = next.transform.FindChild("body");
		}

		/// <summary>
		/// コライダーのサイズ.
		/// </summary>
		/// <returns>The collider size.</returns>
		public UnityEngine.Vector3 GetBoxColliderSize()
		{
			return mCollider.size;
		}

		/// <summary>
		/// ボックスコライダーを取得する.
		/// </summary>
		/// <returns>The box collider component.</returns>
		public override UnityEngine.BoxCollider GetBoxColliderComponent()
		{
			return mCollider;
		}

		/// <summary>
		/// 開始位置を指定.
		/// </summary>
		private void UpdateShotPosition()
		{
			if (null == startNode)
			{
				position = owner.position;
				return;
			}

			position = startNode.position + startOffset;
		}
	}
}
