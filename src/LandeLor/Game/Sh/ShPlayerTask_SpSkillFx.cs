/*
 * Keeps one effect beside the player, one unit above the muzzle's XZ position, until End. Begin
 * takes either an FxID or a prefab. Whichever was used last is remembered, so BeginSpSkill and
 * ExitCutScene can kill and re-emit the same effect. Update and UpdateIdle move the effect every
 * frame. Update returns false while running and true after End, which also runs when the player
 * dies.
 */
namespace LandeLor.Game.Sh {
	/// <summary>
	/// スペシャルスキルのようにエフェクトを出したいときに使う。
	/// </summary>
	public class ShPlayerTask_SpSkillFx : ShPlayerTask {
		private ShFxObject mFx;

		private bool mIsRunning;

		/// <summary>
		/// Only one of these two is in use at a time: a null mFxPrefab means mCurrentFxId is
		/// emitted.
		/// </summary>
		private FxID	mCurrentFxId;
		private ShFxObject	mFxPrefab;

		public ShPlayerTask_SpSkillFx( ShPlayer player_ ) : base( player_ ) {
			mCurrentFxId = FxID.Off;
			mFxPrefab    = null;
		}

		public override bool Update() {
			UpdateFx();

			if( player.IsDead() ) {
				End();
			}

			if( mIsRunning ) {
				return false;
			}

			return true;
		}

		public override bool UpdateIdle() {
			UpdateFx();
			return false;
		}

		public override void BeginSpSkill() {
			KillFx();
			EmitFx();
		}

		public override void ExitCutScene() {
			KillFx();
			EmitFx();
		}

		public void Begin( FxID fxid ) {
			KillFx();
			EmitFx( fxid );
			mIsRunning = true;
		}

		public void Begin( ShFxObject prefab ) {
			KillFx();
			EmitFx( prefab );
			mIsRunning = true;
		}

		public void End() {
			KillFx();
			mIsRunning = false;
		}

		private void EmitFx() {
			if( null == mFxPrefab ) {
				EmitFx( mCurrentFxId );
			} else {
				EmitFx( mFxPrefab );
			}
		}

		private void EmitFx( FxID fxid ) {
			mFxPrefab    = null;
			mCurrentFxId = fxid;
			mFx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( mCurrentFxId, GetPosition(), false );
		}

		private void EmitFx( ShFxObject prefab ) {
			mFxPrefab    = prefab;
			mCurrentFxId = FxID.Off;
			mFx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( prefab, GetPosition(), 0f, false, false );
		}

		private void KillFx() {
			if( null == mFx ) {
				return;
			}
			mFx.Kill();
			mFx = null;
		}

		private void UpdateFx() {
			if( null != mFx ) {
				mFx.transform.localPosition = GetPosition();
			}
		}

		/// <summary>
		/// Subclasses can override this to place the effect elsewhere.
		/// </summary>
		protected virtual UnityEngine.Vector3 GetPosition() {
			var muzzle = player.GetMuzzlePositionXZ();
			muzzle += UnityEngine.Vector3.up;
			return muzzle;
		}
	}
}
