/*
 * Drives a boss that cycles through a child-move phase, a shot phase and a spinning charge. The
 * action table sets the order of these phases, and each phase is entered through OnGimmick. Each
 * frame, UpdateInner_Living runs the current move delegate, advances the shared timer (held while
 * the player's special skill plays) and then runs the current action delegate, so every action
 * reads mTimeRate as its 0-to-1 progress. A spin ends in one of two ways. Finishing the charge
 * sets result Success. Stun damage crossing a threshold during spin-up sets result Failure. The
 * table waits on condition and reads result to choose between the plain return and the stun
 * sequence.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LandeLor.Game.Sh
{
	public class ShEnemy_Boss_0028 : ShEnemyBossObject
	{
		private class AnimId
		{
			public const int Standby = 0;
			public const int Rotate = 1;
			public const int Stun = 2;
			public const int Recover = 3;
		}

		private static class ActionMode
		{
			public const int WAIT = 0;
			public const int ATTACK = 1;
			public const int RETURN = 2;
			public const int DAMAGE_RETURN = 3;
			public const int SHOT = 4;
		}

		private static class Condition
		{
			public const int Idle = 0;
			public const int Rotate = 1;
			public const int Attacking = 2;
			public const int Attacked = 3;
			public const int Returned = 4;
			public const int ShotEnd = 5;
		}

		private static class Result
		{
			public const int Success = 0;
			public const int Failure = 1;
		}

		/// <summary>
		/// Bits OR-ed into the base class's waitFlag by the move and shot updates; the table's
		/// Wait_Flag and ShotFlag entries name the same values.
		/// </summary>
		private const int FLAG_CHILD_MOVE_END = 1;
		private const int FLAG_SHOT_END = 2;
		private const int FLAG_SHOT_MOVE_END = 4;

		/// <summary>
		/// Not serialized, so every instance uses this point; DoBegin moves the transform here.
		/// </summary>
		private Vector3 m_startPosition = new Vector3(0.0f, -20.0f, -20.0f);
		[SerializeField]
		private ShEnemyBossMove.MoveData[] m_childModeMoveData = null;
		[SerializeField]
		private ShEnemyBossMove.MoveData[] m_shotModeMoveData = null;
		[SerializeField]
		private ShFxObject m_fxPrefab_Rotate = null;
		[SerializeField]
		private Vector3 m_fxScale;
		[SerializeField]
		private LanbeTix.Math.Tween.EasingFunc m_fxEraseFunc;
		[SerializeField]
		private string[] m_animNameTable = null;
		[SerializeField]
		private float m_transitionStandby;
		[SerializeField]
		private float m_transitionRotate;
		[SerializeField]
		private float m_transitionStun;
		[SerializeField]
		private float m_transitionRecover = 0.2f;
		[SerializeField]
		private float m_rotateTime = 5.0f;
		[SerializeField]
		private float m_rotateMaxSpeed = 720.0f;
		[SerializeField]
		private float m_attackTime = 0.5f;
		[SerializeField]
		private float m_returnSpeed = 2.0f;
		[SerializeField]
		private Vector3 m_attackEndPosition;
		/// <summary>
		/// Indexed by the player's weapon attribute after clamping to 0..7, so it needs at least
		/// eight entries.
		/// </summary>
		[SerializeField]
		private short[] m_stunAttributeTable = null;
		/// <summary>
		/// Accumulated stun power at or above this value ends the spin with result Failure; see
		/// AddStun.
		/// </summary>
		[SerializeField]
		private int m_stunThreshold = 500;
		[SerializeField]
		[Range(0.0f, 1.0f)]
		private float m_stunRecoverRate = 0.5f;
		[SerializeField]
		private float m_stunCenterRatio = 2.0f;
		[SerializeField]
		private float m_stunSpRatio = 3.0f;
		[SerializeField]
		private float m_stunTime = 1.5f;
		[SerializeField]
		private bool m_stunInvincible = false;
		[SerializeField]
		private float m_shotTime = 5.0f;
		[SerializeField]
		private float m_damageBlinkSpan = 0.1f;
		[SerializeField]
		private float m_damageBlinkTime = 1.0f;
		[SerializeField]
		private Color m_damageBlinkColor;

		private Vector3 mAppearPosition;
		private Vector3 mStartPosition;
		private ShEnemyBossMove mMove = null;
		private System.Action mMoveUpdate = null;
		private ShFxObject mFxRotate = null;
		/// <summary>
		/// One hit flag per player index 0..4, so a charge damages each player at most once;
		/// cleared when a spin begins.
		/// </summary>
		private List<bool> mPlayerDamagedList = null;
		private int mStunCount = 0;
		private float mTimeLength = 0.0f;
		private float mTimeCurrent = 0.0f;
		/// <summary>
		/// Progress of the current timed step, mTimeCurrent / mTimeLength; 1 or more means the step
		/// is over.
		/// </summary>
		private float mTimeRate = 0.0f;
		private float mAngle = 0.0f;
		private float mReturnStartAngle = 0.0f;
		/// <summary>
		/// Last body rotation, also copied onto the rotate effect each frame.
		/// </summary>
		private Quaternion mCurrentBodyRotation;
		private float mRotateSpeed = 0.0f;
		private Renderer[] mFxRenderers = null;
		private MaterialPropertyBlock mFxMpb = null;
		private BoxCollider mAttackColli = null;
		private Common.BlinkComponent mDamageBlinker = null;
		private MaterialPropertyBlock mBodyMpb = null;
		private bool mPrevPause = false;
		private int mCurrentAnimId = 0;

		public ShEnemy_Boss_0028()
		{
			
		}

		/// <summary>
		/// Death sequence: explosion, a wait of 5.0, then termination.
		/// </summary>
		override protected ActionData[] deadActionData
		{
			get
			{
				return s_DeadActionDataTable;
			}
		}

		private ActionData[] s_DeadActionDataTable = new ActionData[]
		{
			ActionData.DeadExplosion(),
			ActionData.Wait(5.0f),
			ActionData.Term(),
		};

		override protected ActionData[] actionData
		{
			get
			{
				return s_ActionDataTable;
			}
		}

		/// <summary>
		/// Gimmick entries call OnGimmick with an ActionMode value; Wait_Condition and JumpResult
		/// read the condition and result fields that UpdateAction_Attack, AddStun and EndReturn
		/// set.
		/// </summary>
		private ActionData[] s_ActionDataTable = new ActionData[]
		{
			ActionData.InvincibleON(),
			ActionData.Move(3.0f, new Vector3(0.0f, 0.0f, -11.0f), LanbeTix.Math.Tween.EasingFunc.OutQuint),
			ActionData.Wait(3.0f),
			ActionData.InvincibleOFF(), // 無敵解除
			ActionData.Gimmick(ActionMode.WAIT), // サブ攻撃タートルシェル開始
			ActionData.Child(0, 7.0f), // サブ攻撃終了 or 横移動
			ActionData.Wait_DestoryChild(), // サブ終了待機 タートル破壊 or 4以上敵死亡

			ActionData.Wait_Flag(FLAG_CHILD_MOVE_END), // 子の移動終了待ち

			ActionData.Gimmick(ActionMode.SHOT), // ショット開始
			ActionData.ShotFlag(FLAG_SHOT_END),
			ActionData.Wait_Flag(FLAG_SHOT_MOVE_END), // ショット終了待ち

			ActionData.Gimmick(ActionMode.ATTACK), // 高速回転開始
			ActionData.Wait_Condition(Condition.Attacked), // 高速回転攻撃の終了待ち
			ActionData.JumpResult(Result.Success, 14), // 回転成功なら通常攻撃側へ
			ActionData.JumpResult(Result.Failure, 19), // 回転失敗なら戻る側へ

			ActionData.Gimmick(ActionMode.RETURN), // 攻撃後の戻り開始

			ActionData.Wait_Condition(Condition.Returned),// 攻撃終了後に位置に戻ってる
			ActionData.Jump(3),
			ActionData.Wait(),

			ActionData.Gimmick(ActionMode.DAMAGE_RETURN), // 戻る開始

			ActionData.Wait_Condition(Condition.Returned), // 戻った
			ActionData.Jump(3),
		};

		/// <summary>
		/// Per-frame action step; UpdateRotateFx and CanStun also compare it against method groups
		/// to tell which action is running.
		/// </summary>
		private System.Action onUpdateAction
		{
			get;
			set;
		}

		override protected Vector3 startPosition
		{
			get
			{
				return m_startPosition;
			}
		}

		override public void Create()
		{
			base.Create();

			// May stay null if no such child exists; EnableAttackCollision checks for that.
			mAttackColli = LanbeTix.Utility.SearchComponentRecursively<BoxCollider>("attack_collision", transform);

			// プレイヤー毎の当たり済みリスト
			mPlayerDamagedList = new List<bool>(5);
			// Capacity is 5 from the constructor, so this adds exactly five false slots and Count
			// then matches for ClearPlayerDamageList.
			for (int i = 0; i < mPlayerDamagedList.Capacity; i++)
			{
				mPlayerDamagedList.Add(false);
			}
			ClearPlayerDamageList();

			mDamageBlinker = GetComponent<Common.BlinkComponent>();
			mBodyMpb = new MaterialPropertyBlock();
			mFxMpb = new MaterialPropertyBlock();

			mMove = new ShEnemyBossMove(this, m_childModeMoveData, true);
		}

		override protected void DoBegin()
		{
			base.DoBegin();

			mDamageBlinker.Clear();

			// メンバ変数をクリアして初期化
			bodyAnimSpeed = 1.0f;
			// Nonzero so the division in UpdateInner_Living gives a finite rate before the first
			// SetTime.
			mTimeLength = 1.0f;
			mStunCount = 0;

			transform.position = m_startPosition;

			// ギミック
			onGimmick = OnGimmick;

			// アクション初期化
			onUpdateAction = UpdateAction_Wait;

			EnableAttackCollision(false);

			// 回転したまま出現した時にフリーズしないように
			PlayAnimation(AnimId.Standby, 0, 1, false);

			mMoveUpdate = MoveUpdate_Idle;
		}

		void EnableAttackCollision(bool flag)
		{
			if (null == mAttackColli) { return; }
			mAttackColli.enabled = flag;
		}

		/// <summary>
		/// 独自更新
		/// </summary>
		override protected void UpdateInner_Living()
		{
			// Runs whichever mover OnGimmick installed; it stays idle outside the child and shot
			// phases.
			mMoveUpdate();

			// 演出中を一時停止
			if (!ShPlayerController.Instance.spSkillPlaying)
			{
				// Not advanced while the special skill plays, which freezes every timed step in
				// this class.
				mTimeCurrent += ShTimeBehaviour.deltaTime_PauseScale;
				mTimeRate = mTimeCurrent / mTimeLength;
			}

			// アクション実行
			if (onUpdateAction != null)
			{
				onUpdateAction();
			}

			UpdateRotateFx();
		}

		void UpdateRotateFx()
		{
			if (null == mFxRotate) { return; }

			mFxRotate.transform.localScale = m_fxScale;
			mFxRotate.transform.localPosition = position;
			mFxRotate.transform.localRotation = mCurrentBodyRotation;

			// Fx透過
			float alpha = 1.0f;
			if (onUpdateAction == UpdateAction_Return)
			{
				// During the return the effect fades from opaque to clear over the return time,
				// using the configured easing.
				alpha = LanbeTix.Math.Tween.Evaluate(m_fxEraseFunc, 1.0f, 0.0f, mTimeRate);
			}
			else
			{
				// Otherwise opacity follows spin speed: 360 of a 720 maximum gives 0.5, and the
				// zero speed set on return or stun hides it.
				alpha = mRotateSpeed / m_rotateMaxSpeed;
				alpha = Mathf.Clamp01(alpha);
			}

			Color color = Color.white;
			color.a = alpha;
			mFxMpb.SetColor(ShConst.ShaderPropId_Color, color);
			for (int i = 0; i < mFxRenderers.Length; i++)
			{
				mFxRenderers[i].SetPropertyBlock(mFxMpb);
			}
		}

		void EmitRotateFx()
		{
			// Kills any earlier instance so only one effect is tracked.
			KillRotateFx();
			mFxRotate = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(
				m_fxPrefab_Rotate, position, 0.0f, false, false
			);
			// Renderers are cached per instance, inactive children included, for the alpha
			// updates.
			mFxRenderers = mFxRotate.GetComponentsInChildren<Renderer>(true);
			UpdateRotateFx();
		}

		void KillRotateFx()
		{
			if (null != mFxRotate)
			{
				mFxRotate.Kill();
				mFxRotate = null;
			}
		}

		/// <summary>
		/// ギミック
		/// </summary>
		/// <param name="gimmickId"></param>
		void OnGimmick(int gimmickId)
		{
			// Stops the previous mover first; only WAIT and SHOT install a new one.
			mMoveUpdate = MoveUpdate_Idle;

			switch (gimmickId)
			{
			case ActionMode.ATTACK:
				BeginAction_Attack();
				break;
			case ActionMode.RETURN:
				BeginAction_Return();
				break;
			case ActionMode.DAMAGE_RETURN:
				BeginAction_Stun();
				break;
			case ActionMode.SHOT:
				BeginAction_Shot();
				break;
			case ActionMode.WAIT:
			default:
				// Clearing all bits keeps flags from the previous cycle from satisfying the next
				// waits.
				waitFlag = 0;
				mMove.Setup(this, m_childModeMoveData, false);
				mMoveUpdate = MoveUpdate_Child;

				PlayAnimation(AnimId.Standby, m_transitionStandby, 1.0f, false);

				onUpdateAction = UpdateAction_Wait;
				break;
			}
		}

		/// <summary>
		/// 残り時間を設定
		/// </summary>
		void SetTime(float t)
		{
			mTimeLength = t;
			mTimeCurrent = 0.0f;
			mTimeRate = 0.0f;
		}

		/// <summary>
		/// 時間経過した？
		/// </summary>
		bool IsTimeElapsed()
		{
			return mTimeRate >= 1.0f;
		}

		void MoveUpdate_Idle()
		{
			// do nothing
		}

		void MoveUpdate_Child()
		{
			mMove.Update();
			if (mMove.isPlaying) { return; }

			// Once the child move data has played out, this bit is set again on every later frame,
			// which the OR leaves unchanged.
			waitFlag |= FLAG_CHILD_MOVE_END;
		}

		void MoveUpdate_Shot()
		{
			mMove.Update();
			if (mMove.isPlaying) { return; }

			waitFlag |= FLAG_SHOT_MOVE_END;
		}

		void BeginAction_Shot()
		{
			// The shot phase runs two separate clocks: the mover sets FLAG_SHOT_MOVE_END when
			// done, and the timer sets FLAG_SHOT_END after m_shotTime.
			mMove.Setup(this, m_shotModeMoveData, false);
			mMoveUpdate = MoveUpdate_Shot;

			SetTime(m_shotTime);
			onUpdateAction = UpdateAction_Shot;
		}

		void UpdateAction_Shot()
		{
			if (!IsTimeElapsed()) { return; }

			waitFlag |= FLAG_SHOT_END;
			condition = Condition.ShotEnd;
			onUpdateAction = UpdateAction_Wait;
		}

		/// <summary>
		/// 高速回転
		/// </summary>
		void BeginAction_Attack()
		{
			// Keeps part of the earlier stun count, so later spins reach the threshold sooner.
			mStunCount = (int)(mStunCount * m_stunRecoverRate);

			ClearPlayerDamageList();

			// Position the charge starts from and the return heads back to.
			mAppearPosition = position;

			condition = Condition.Rotate;
			SetTime(m_rotateTime);
			PlayAnimation(AnimId.Rotate, m_transitionRotate, 1.0f, false);
			onUpdateAction = UpdateAction_Attack;
			mAngle = 0.0f;

			EmitRotateFx();
		}

		/// <summary>
		/// 高速回転
		/// </summary>
		void UpdateAction_Attack()
		{
			// Re-creates the effect if none is held, but not while the special skill plays.
			if (null == mFxRotate && !ShPlayerController.Instance.spSkillPlaying)
			{
				EmitRotateFx();
			}

			// Once AddStun or the charge end sets Attacked, neither case matches and this step
			// does nothing until a gimmick replaces it.
			switch (condition)
			{
			case Condition.Rotate:
				// Speed ramps linearly to the maximum over m_rotateTime: halfway through with a
				// 720 maximum, 360 degrees are added per frame.
				mRotateSpeed = Mathf.Lerp(0.0f, m_rotateMaxSpeed, mTimeRate);
				RotateBody();

				// 時間経過したら攻撃開始
				if (IsTimeElapsed())
				{
					// Spin-up is over: start the charge with the hit box on and invincibility on.
					condition = Condition.Attacking;
					SetTime(m_attackTime);
					EnableAttackCollision(true);

					invincible = true;
				}
				break;
			case Condition.Attacking:
				RotateBody();
				// The charge eases from the spin start to m_attackEndPosition over m_attackTime.
				position = LanbeTix.Math.Tween.Evaluate(LanbeTix.Math.Tween.EasingFunc.OutCubic, mAppearPosition, m_attackEndPosition, mTimeRate);

				// 時間経過したら戻る開始
				if (IsTimeElapsed())
				{
					invincible = false;
					EnableAttackCollision(false);

					condition = Condition.Attacked;
					result = Result.Success; // ここまで来たらステータス成功

					// 戻る開始はギミックから
				}
				break;
			}
		}

		/// <summary>
		/// 回転
		/// </summary>
		void RotateBody()
		{
			// スキル中は止める
			if (!ShPlayerController.Instance.spSkillPlaying)
			{
				// Added once per frame, not scaled by delta time.
				mAngle += mRotateSpeed;
			}
			// Wrapped into -360..360 so the angle stays bounded.
			mAngle = LanbeTix.Math.Repeat(mAngle, -360.0f, 360.0f);
			mCurrentBodyRotation = Quaternion.AngleAxis(mAngle, Vector3.up);
			transform.localRotation = mCurrentBodyRotation;
		}

		/// <summary>
		/// アニメ変更
		/// </summary>
		void PlayAnimation(int animId, float transition, float speed, bool force = false)
		{
			bodyAnimSpeed = speed; // UBNのモーション進行はこちらで指定しないと上書きされてしまう
			bossAnimator.speed = speed;
			string stateName = m_animNameTable[animId];
			// A null table entry skips the state change, but the speed set above still applies.
			if (null == stateName) { return; }
			// Without force, a state that is already playing is left running instead of being
			// restarted.
			if (!force && playAnimStateName == stateName) { return; }

			mCurrentAnimId = animId;

			// A zero or negative transition plays the state at once; otherwise it cross-fades over
			// that length.
			if (0 >= transition)
			{
				PlayAnim(stateName);
			}
			else
			{
				CrossAnim(stateName, transition);
			}
		}

		void BeginAction_Stun()
		{
			DamageBlink();

			// ダメージで戻る関係の処理を開始
			onUpdateAction = UpdateAction_Stun;
			// Zero speed also drops the rotate effect's opacity to zero.
			mRotateSpeed = 0.0f;
			// The start angle is wrapped into 0..360, so the unwind always eases down toward 0.
			mReturnStartAngle = LanbeTix.Math.Repeat(mAngle, 0.0f, 360.0f);
			SetTime(m_stunTime);
			if (m_stunInvincible)
			{
				invincible = true;
			}

			PlayAnimation(AnimId.Stun, m_transitionStun, 1.0f, false);
		}

		void UpdateAction_Stun()
		{
			// Unwinds the body to angle 0 over m_stunTime while standing in place.
			mAngle = LanbeTix.Math.Tween.Evaluate(
				LanbeTix.Math.Tween.EasingFunc.OutCubic, mReturnStartAngle, 0.0f, mTimeRate
			);
			RotateBody();

			// 高速回転終了
			if (IsTimeElapsed())
			{
				invincible = false;
				PlayAnimation(AnimId.Recover, m_transitionRecover, 1.0f, false);
				onUpdateAction = UpdateAction_StunRecover;
				// A fixed 1.0 on the shared timer lets the recover animation play before
				// EndReturn.
				SetTime(1.0f);
			}
		}

		void UpdateAction_StunRecover()
		{
			if (!IsTimeElapsed()) { return; }

			// Stun only starts during spin-up, before the charge moves the boss, so the snap in
			// EndReturn lands on the same spot.
			EndReturn();
		}

		void BeginAction_Return()
		{
			// 接触終了
			EnableAttackCollision(false);

			bodyAnimSpeed = 1.0f; // UBNのモーション進行はこちらで指定しないと上書きされてしまう
			PlayAnimation(AnimId.Standby, m_transitionStandby, 1.0f, false);

			mStartPosition = position;

			// 移動時間を速度から算出
			float dist = (mAppearPosition - mStartPosition).magnitude;
			// Duration comes from distance and speed: 6 units at speed 2 takes 3, while 0.6 units
			// would take 0.3 and is raised to 0.5, which also keeps the duration above zero when
			// the distance is zero.
			float time = dist / m_returnSpeed;
			if (time <= 0.5f) { time = 0.5f; } // 最小値指定

			SetTime(time);

			onUpdateAction = UpdateAction_Return;
			mRotateSpeed = 0.0f;
			mReturnStartAngle = LanbeTix.Math.Repeat(mAngle, 0.0f, 360.0f);
		}

		void UpdateAction_Return()
		{
			// Unwinds the spin and glides back to the charge start together, both driven by
			// mTimeRate.
			mAngle = LanbeTix.Math.Tween.Evaluate(
				LanbeTix.Math.Tween.EasingFunc.OutCubic, mReturnStartAngle, 0.0f, mTimeRate
			);
			RotateBody();

			position = LanbeTix.Math.Tween.Evaluate(
				LanbeTix.Math.Tween.EasingFunc.InOutCubic, mStartPosition, mAppearPosition, mTimeRate
			);

			if (!IsTimeElapsed()) { return; }

			EndReturn();
		}

		void EndReturn()
		{
			// Lands exactly on the charge start whatever the last tween sample was.
			position = mAppearPosition;
			KillRotateFx();
			// Ends both the plain return and the stun recovery with the same condition.
			condition = Condition.Returned;
			onUpdateAction = UpdateAction_Wait;
		}

		void UpdateAction_Wait()
		{
			// do nothing
		}

		bool CanStun()
		{
			// Stun only builds during spin-up, not during the charge, after it, or outside the
			// spin action.
			if (onUpdateAction != UpdateAction_Attack) { return false; }

			switch (condition)
			{
			case Condition.Rotate:
				return true;
			}

			return false;
		}

		override protected void OnPostDirectDamage(ShPlayer player)
		{
			if (!CanStun()) { return; }

			AddStun(player);
		}

		override protected void OnPostBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
		{
			if (!CanStun()) { return; }

			AddStun(bullet.player);
		}

		void AddStun(ShPlayer player)
		{
			// Example: a table value of 100, hit by a controllable player outside the special
			// skill, gives 100 × 2 = 200; with a threshold of 500 the third such hit reaches 600
			// and ends the spin.
			int attr = player.GetWeaponAttr();
			attr = Mathf.Clamp(attr, 0, 7);
			int power = m_stunAttributeTable[attr];

			// The special skill takes priority over the controllable check; any other hit keeps a
			// ratio of 1.
			float ratio = 1.0f;
			if (ShPlayerController.Instance.spSkillPlaying)
			{
				ratio = m_stunSpRatio;
			}
			else if (player.controlable)
			{
				ratio = m_stunCenterRatio;
			}

			power = (int)(power * ratio);
			mStunCount += power;

			if (mStunCount >= m_stunThreshold)
			{
				// Resets the count and ends the spin with result Failure instead of finishing the
				// charge.
				mStunCount = 0;
				condition = Condition.Attacked;
				result = Result.Failure;
			}
		}

		override protected void UpdateInner_Dead()
		{
			// NOP
		}

		override protected void OnDeadStart()
		{
			// Freezes the body animation and removes the spin effect when death begins.
			bodyAnimSpeed = 0.0f;
			KillRotateFx();
		}

		override protected void OnDeadEnd()
		{
			// NOP
		}

		override protected void DoTriggerEnter(Collider collider)
		{
			ShPlayer player = collider.gameObject.GetComponent<ShPlayer>();
			if (null == player) { return; }
			// Each player takes the contact hit once per spin; player.index must be 0..4.
			if (mPlayerDamagedList[player.index]) { return; }

			// エフェクト
			ShFxObject fx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.GetPlayerDamagedFxPrefab(EnemyBulletEffect.Default);
			LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(fx, player.currentPosition, 0.0f, false, false);

			mPlayerDamagedList[player.index] = true;
			player.DamageWithHitback(hitDamage, this);
		}

		/// <summary>
		/// 当たり済みリストを初期化
		/// </summary>
		void ClearPlayerDamageList()
		{
			// Keeps the list length and only resets the flags.
			for (int i = 0; i < mPlayerDamagedList.Count; i++)
			{
				mPlayerDamagedList[i] = false;
			}
		}

		void DamageBlink()
		{
			if (null == mDamageBlinker) { return; }
			// A blink already running is not restarted.
			if (mDamageBlinker.isBlinking) { return; }

			mDamageBlinker.Begin(
				m_damageBlinkSpan, m_damageBlinkTime,
				OnDamageBlinkTop, OnDamageBlinkBottom
			);
		}

		void OnDamageBlinkTop()
		{
			// The blink alternates the additive color of every body renderer between black and
			// m_damageBlinkColor.
			mBodyMpb.SetColor(ShConst.ShaderPropId_AddColor, Color.black);
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].SetPropertyBlock(mBodyMpb);
			}
		}

		void OnDamageBlinkBottom()
		{
			mBodyMpb.SetColor(ShConst.ShaderPropId_AddColor, m_damageBlinkColor);
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].SetPropertyBlock(mBodyMpb);
			}
		}
	}
}
