/*
 * Drives one boss through a scripted action table that the base class steps through. The table's
 * Gimmick entries call OnGimmick, which swaps two per-frame delegates: mMoveUpdate for spline
 * motion and onUpdateAction for the current behaviour. Wait_Condition and Wait_Flag entries hold
 * until the code here sets condition or bits of waitFlag. The attack advances, winds up, then
 * charges to a fixed point with its hit collider on and sets result to Success; stun built up from
 * player hits during the advance and wind-up can end it early with Failure. One shared timer
 * (SetTime, mTimeCurrent, mTimeRate) paces each phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using Tween = LanbeTix.Math.Tween;
using EasingFunc = LanbeTix.Math.Tween.EasingFunc;

namespace LandeLor.Game.Sh
{
	// エレー
	public class ShEnemy_Boss_0030 : ShEnemyBossObject
	{
		private static class ActionMode
		{
			public const int WAIT = 0;
			public const int ATTACK = 1;
			public const int RETURN = 2;
			public const int DAMAGE_RETURN = 3;
			public const int SHOT = 4;
		}

		/// <summary>
		/// These values are written to the base class's condition. Move, Standby and Attacking are
		/// inner phases of the attack; Attacked, Returned and ShotEnd are the values the action
		/// tables wait on.
		/// </summary>
		private static class Condition
		{
			public const int Idle = 0;
			public const int Move = 1;
			public const int Standby = 2;
			public const int Attacking = 3;
			public const int Attacked = 4;
			public const int Returned = 5;
			public const int ShotEnd = 6;
		}

		/// <summary>
		/// The value written to result after an attack: Success when the charge runs to its end,
		/// Failure when stun breaks it.
		/// </summary>
		private static class Result
		{
			public const int Success = 0;
			public const int Failure = 1;
		}

		/// <summary>
		/// Bits OR-ed into waitFlag by the spline updates. Each is a separate power of two so they
		/// can be set together. Only gimmick 0 clears them.
		/// </summary>
		private const int FLAG_CHILD_MOVE_END = 1;
		private const int FLAG_SHOT_END = 2;
		private const int FLAG_SHOT_MOVE_END = 4;

		[SerializeField]
		private BulletPool m_bulletPool;
		[SerializeField]
		private EnemyBulletType m_bulletType;
		[SerializeField]
		private ShFxObject m_fxAttack;
		[SerializeField]
		private Vector3 m_fxPosition;

		/// <summary>
		/// Not serialized. DoBegin places the boss here, and startPosition returns it.
		/// </summary>
		private Vector3 m_startPosition = new Vector3(0f, -20f, -20f);
		[SerializeField]
		private float m_moveDistance = 1.5f;
		[SerializeField]
		private float m_moveTime = 5f;
		[SerializeField]
		private EasingFunc m_moveFunc;
		[SerializeField]
		private string m_animNameStandby;
		[SerializeField]
		private float m_transitionStandby;
		[SerializeField]
		private float m_standbyTime = 2f;
		[SerializeField]
		private float m_standbyAnimSpeed = 2f;
		[SerializeField]
		private EasingFunc m_standbyAnimFunc;
		[SerializeField]
		private string m_animNamePreAttack;
		[SerializeField]
		private float m_transitionPreAttack;
		[SerializeField]
		private float m_attackTime = 0.5f;
		[SerializeField]
		private string m_animNameAttack;
		[SerializeField]
		private float m_transitionAttack;
		[SerializeField]
		private float m_attackPosition = 2f;
		[SerializeField]
		private bool m_enableAvoid = true;
		[SerializeField]
		private float m_attackCollisionDelayTime;
		[SerializeField]
		private float m_returnSpeed = 2f;

		[SerializeField]
		private int m_stunThreshold = 500;
		[SerializeField, Range(0f, 1f)]
		private float m_stunRecoverRate = 0.5f;
		/// <summary>
		/// Indexed by the player's weapon attribute clamped to 0..7, so it needs at least eight
		/// entries.
		/// </summary>
		[SerializeField]
		private short[] m_stunAttributeTable;
		/// <summary>
		/// Multiplier for hits from the controllable player. m_stunSpRatio takes its place while a
		/// special skill plays.
		/// </summary>
		[SerializeField]
		private float m_stunCenterRatio = 2f;
		[SerializeField]
		private float m_stunSpRatio = 3f;

		[SerializeField]
		private Color m_damageBlinkColor;
		[SerializeField]
		private float m_damageBlinkSpan = 0.1f;
		[SerializeField]
		private float m_damageBlinkTime = 1f;

		[SerializeField]
		private ShEnemyBossMove.MoveData[] m_childModeMoveData;
		[SerializeField]
		private ShEnemyBossMove.MoveData[] m_shotModeMoveData;

		[SerializeField]
		private float m_shotTime = 5f;
		
		private Vector3 mWaitPosition;
		private Vector3 mStartPosition;
		private Vector3 mEndPosition;
		private List<bool> mPlayerDamagedList;
		private int mStunCount;
		private float mTimeLength;
		private float mTimeCurrent;
		/// <summary>
		/// Elapsed fraction of mTimeLength. It reaches 1 when the phase's time is up and keeps
		/// growing past that.
		/// </summary>
		private float mTimeRate;
		private BoxCollider mAttackColli;
		private BlinkComponent mDamageBlinker;
		private MaterialPropertyBlock mBodyMpb;
		private ShEnemyBossMove mMove;
		private Action mMoveUpdate;
		private bool mPrevPause;
		/// <summary>
		/// Death sequence: explosion, a wait of 5, then terminate.
		/// </summary>
		private ActionData[] s_DeadActionDataTable =
		{
			ActionData.DeadExplosion(),
			ActionData.Wait(5f),
			ActionData.Term(),
		};
		/// <summary>
		/// Entries run in order from index 0, and Jump and JumpResult targets are indices into this
		/// array. Index 12 is Gimmick(2), 15 is Gimmick(3) and 17 is Gimmick(4). The final Jump(3)
		/// restarts at InvincibleOFF, so the entry move and first wait run only once.
		/// </summary>
		private ActionData[] s_ActionDataTable =
		{
			ActionData.InvincibleON(),
			ActionData.Move(3f, new Vector3(0f, 0f, -10f), EasingFunc.OutQuint),
			ActionData.Wait(3f),
			ActionData.InvincibleOFF(),
			ActionData.Gimmick(0),
			ActionData.Child(0, 7f),
			ActionData.Wait_DestoryChild(),
			ActionData.Wait_Flag(FLAG_CHILD_MOVE_END),
			ActionData.Gimmick(1),
			ActionData.Wait_Condition((int)Condition.Attacked),
			ActionData.JumpResult(Result.Success, 12),
			ActionData.JumpResult(Result.Failure, 15),
			ActionData.Gimmick(2),
			ActionData.Wait_Condition((int)Condition.Returned),
			ActionData.Jump(17),
			ActionData.Gimmick(3),
			ActionData.Wait_Condition((int)Condition.Returned),
			ActionData.Gimmick(4),
			ActionData.ShotCondition((int)Condition.ShotEnd),
			ActionData.Wait_Flag(FLAG_SHOT_MOVE_END),
			ActionData.Jump(3),
		};
		/// <summary>
		/// Same sequence as s_ActionDataTable except that the Child entry's second argument is 20
		/// instead of 7.
		/// </summary>
		private ActionData[] s_ActionDataTable_10032 =
		{
			ActionData.InvincibleON(),
			ActionData.Move(3f, new Vector3(0f, 0f, -10f), EasingFunc.OutQuint),
			ActionData.Wait(3f),
			ActionData.InvincibleOFF(),
			ActionData.Gimmick(0),
			ActionData.Child(0, 20f),
			ActionData.Wait_DestoryChild(),
			ActionData.Wait_Flag(FLAG_CHILD_MOVE_END),
			ActionData.Gimmick(1),
			ActionData.Wait_Condition((int)Condition.Attacked),
			ActionData.JumpResult(Result.Success, 12),
			ActionData.JumpResult(Result.Failure, 15),
			ActionData.Gimmick(2),
			ActionData.Wait_Condition((int)Condition.Returned),
			ActionData.Jump(17),
			ActionData.Gimmick(3),
			ActionData.Wait_Condition((int)Condition.Returned),
			ActionData.Gimmick(4),
			ActionData.ShotCondition((int)Condition.ShotEnd),
			ActionData.Wait_Flag(FLAG_SHOT_MOVE_END),
			ActionData.Jump(3),
		};

		protected override ActionData[] deadActionData
		{
			get
			{
				return s_DeadActionDataTable;
			}
		}
		protected override ActionData[] actionData
		{
			get
			{
				// The listed enemy ids use the table with the larger Child value; every other id
				// uses the default table.
				switch (enemyDB.id)
				{
					case 10032: // チラハウ(成長)
					case 10033: // チラハウ(修羅)
					case 10132: // 降臨チラハウ(成長)
					case 10133: // 降臨チラハウ(修羅)
						return s_ActionDataTable_10032;
				}

				return s_ActionDataTable;
			}
		}
		private Action onUpdateAction { get; set; }
		protected override Vector3 startPosition
		{
			get
			{
				return m_startPosition;
			}
		}

		public override void Create()
		{
			base.Create();

			// This may be null; EnableAttackCollision then does nothing.
			mAttackColli = Utility.SearchComponentRecursively<BoxCollider>("attack_collision", transform);

			// Five slots, filled with false. DoTriggerEnter indexes this by player.index, so
			// player indices must stay below 5.
			mPlayerDamagedList = new List<bool>(5);
			for (int i = 0; i < mPlayerDamagedList.Capacity; ++i) mPlayerDamagedList.Add(false);
			ClearPlayerDamageList();

			mDamageBlinker = GetComponent<BlinkComponent>();
			mBodyMpb = new MaterialPropertyBlock();

			// スプライン移動クラス作成
			mMove = new ShEnemyBossMove(this, m_childModeMoveData, true);

			// 弾丸プール登録
			SingletonBehaviour<ShBulletManager>.Instance.RegisterEnemyExtraPool((int)m_bulletType, m_bulletPool);
		}
		/// <summary>
		/// Resets per-run state: blink, animation speed, timer, stun, position, gimmick handler,
		/// behaviour, hit collider, animation and motion. Setting mTimeLength to 1 keeps mTimeRate
		/// finite before the first SetTime.
		/// </summary>
		protected override void DoBegin()
		{
			base.DoBegin();

			// ダメージ点滅停止
			mDamageBlinker.Clear();

			// アニメ速度初期化
			bodyAnimSpeed = 1f;

			// タイマー設定
			mTimeLength = 1f;

			// スタン値クリア
			mStunCount = 0;

			// 位置を初期化
			transform.position = m_startPosition;

			// ギミック
			onGimmick = OnGimmick;

			// 待機アクション
			onUpdateAction = UpdateAction_Wait;

			// 当たり判定をOFF
			EnableAttackCollision(false);

			// 待機アニメ再生
			PlayAnimation(m_animNameStandby, 0f, 1f);

			// 待機動作
			mMoveUpdate = new Action(MoveUpdate_Idle);
		}
		/// <summary>
		/// When check is set, the call returns early if the collider is already in the wanted
		/// state, so repeated calls during the charge do not assign enabled again.
		/// </summary>
		private void EnableAttackCollision(bool flag, bool check = false)
		{
			if (null == mAttackColli)
			{
				return;
			}

			if (true == check &&
				mAttackColli.enabled == flag)
			{
				return;
			}
			mAttackColli.enabled = flag;
		}

		// 生存中更新
		protected override void UpdateInner_Living()
		{
			// 動作
			mMoveUpdate();

			// SPスキル中以外
			if (false == ShPlayerController.Instance.spSkillPlaying)
			{
				// 経過時間更新処理
				mTimeCurrent += ShTimeBehaviour.deltaTime_PauseScale;
				// The timer only advances outside a special skill, so the phase in progress holds
				// still while one plays. With mTimeLength 5 and 0.5 elapsed, mTimeRate is 0.1.
				mTimeRate = mTimeCurrent / mTimeLength;
			}

			// アクション
			if (null != onUpdateAction)
			{
				onUpdateAction();
			}

		}

		// ギミック処理
		private void OnGimmick(int gimmickId)
		{
			// Every gimmick first stops spline motion. Case 4 and the default case then install
			// their own motion.
			mMoveUpdate = new Action(MoveUpdate_Idle);
			switch (gimmickId)
			{
				case 1:
					BeginAction_Attack();
					break;

				case 2:
					// 戻り行動開始
					BeginAction_Return();
					break;

				case 3:
					DamageBlink();
					// 戻り行動開始
					BeginAction_Return();
					break;

				case 4:
					mMove.Setup(this, m_shotModeMoveData, false);
					mMoveUpdate = new Action(MoveUpdate_Shot);
					BeginAction_Shot();
					break;

				// The default case covers gimmick 0 and any id not listed above.
				default:
					// ボスフラグの初期化
					waitFlag = 0;

					// 子供増殖時動作
					mMove.Setup(this, m_childModeMoveData, false);
					mMoveUpdate = new Action(MoveUpdate_Child);

					// 待ち処理
					onUpdateAction = UpdateAction_Wait;
					break;
			}
		}

		// 経過時間のセット
		private void SetTime(float t)
		{
			// Non-positive lengths become 0.1 so mTimeRate never divides by zero.
			// BeginAction_Return passes 0 when the boss is already at its wait position.
			if (0f >= t) // 0以下だと危険
			{
				t = 0.1f;
			}
			mTimeLength = t;
			mTimeCurrent = 0f;
			mTimeRate = 0f;
		}

		// 指定経過時間
		private bool IsTimeElapsed()
		{
			if (mTimeRate >= 1f)
			{
				return true;
			}
			return false;
		}


		// 攻撃開始
		private void BeginAction_Shot()
		{
			// 設定時間
			SetTime(m_shotTime);

			// 攻撃待ち
			onUpdateAction = UpdateAction_Shot;
		}
		// 攻撃待ち
		private void UpdateAction_Shot()
		{
			if (false == IsTimeElapsed())
			{
				return;
			}

			// The ShotCondition entry in the table waits for this value.
			condition = (int)Condition.ShotEnd;

			// 待ち処理
			onUpdateAction = UpdateAction_Wait;
		}

		// 攻撃開始
		private void BeginAction_Attack()
		{
			// Only m_stunRecoverRate of the earlier stun carries over; with rate 0.5, a stun of
			// 300 becomes 150.
			mStunCount = (int)(mStunCount * m_stunRecoverRate);

			ClearPlayerDamageList();

			// 待機位置
			mWaitPosition = position;

			// 移動開始位置
			mStartPosition = mWaitPosition;

			// 移動終了位置
			mEndPosition = mStartPosition + (Vector3.forward * m_moveDistance);

			// 前移動
			condition = (int)Condition.Move;

			// 移動時間
			SetTime(m_moveTime);

			// 前進待ち
			onUpdateAction = UpdateAction_Attack;
		}
		// 攻撃待ち
		private void UpdateAction_Attack()
		{
			switch (condition)
			{
				case (int)Condition.Move: // 前移動
					// 位置の更新
					position = Tween.Evaluate(m_moveFunc, mStartPosition, mEndPosition, mTimeRate);
					// 指定時間経過後
					if (IsTimeElapsed())
					{
						// 予備動作へ
						PlayAnimation(m_animNamePreAttack, m_transitionPreAttack, 1f);

						// 設定時間
						SetTime(m_standbyTime);

						// 待機中
						condition = (int)Condition.Standby;
					}
					break;

				case (int)Condition.Standby: // 待機中
					// Ramps animator speed from 1 to m_standbyAnimSpeed over the wind-up.
					bossAnimator.speed = Tween.Evaluate(m_standbyAnimFunc, 1f, m_standbyAnimSpeed, mTimeRate);
					// 待機の時間
					if (IsTimeElapsed())
					{
						// 攻撃中へ
						condition = (int)Condition.Attacking;

						// 設定時間
						SetTime(m_attackTime);

						// 攻撃動作へ
						PlayAnimation(m_animNameAttack, m_transitionAttack, 1f);

						mStartPosition = position;
						// This is an absolute point on the Z axis, not an offset; with
						// m_attackPosition 2 it is (0, 0, -2).
						mEndPosition = Vector3.back * m_attackPosition;

						// 攻撃動作開始タイミング
						if (0f >= m_attackCollisionDelayTime)
						{
							EnableAttackCollision(true);
						}

						// 無敵
						invincible = true;

						// エフェクト
						SingletonBehaviour<ShFxController>.Instance.Emit(m_fxAttack, m_fxPosition);

						// 回避アクション
						if (true == m_enableAvoid)
						{
							ShPlayerController.Instance.ForEachLivingPlayer((p) => p.ChangeEmergency());
						}
					}
					break;

				case (int)Condition.Attacking: // 攻撃中
					// 確定ダメージタイミング
					if (0f < m_attackCollisionDelayTime && mTimeCurrent >= m_attackCollisionDelayTime)
					{
						EnableAttackCollision(true, true);
					}

					// 位置の更新
					position = Tween.Evaluate(LanbeTix.Math.Tween.EasingFunc.OutCubic, mStartPosition, mEndPosition, mTimeRate);
					// 指定時間経過後
					if (IsTimeElapsed())
					{
						// 無敵解除
						invincible = false;

						// 当たり判定を消す
						EnableAttackCollision(false);

						// 攻撃終了
						condition = (int)Condition.Attacked;

						// 攻撃成功
						result = Result.Success;
					}
					break;
			}
		}

		// アニメーション切り替え
		private void PlayAnimation(string state, float transition, float speed)
		{
			// 変わるように再生開始
			bodyAnimSpeed = speed;
			// Speed is applied even when the state is already playing, so this also changes speed
			// without restarting the clip.
			bossAnimator.speed = speed;

			// すでに再生中のアニメであれば抜ける
			if (playAnimStateName == state)
			{
				return;
			}

			// A zero or negative transition switches at once; otherwise the animator cross-fades
			// over that duration.
			if (0f >= transition)
			{
				PlayAnim(state);
			}
			else
			{
				CrossAnim(state, transition);
			}
		}

		// 待機動作
		private void MoveUpdate_Idle()
		{
		}
		// 増殖時動作
		private void MoveUpdate_Child()
		{
			// 移動の更新
			mMove.Update();

			// スプラインを通り終えたら
			if (true == mMove.isPlaying)
			{
				return;
			}

			// スプライン移動完了
			waitFlag |= FLAG_CHILD_MOVE_END;
		}
		// 発射時動作
		private void MoveUpdate_Shot()
		{
			// 移動の更新
			mMove.Update();

			// スプラインを通り終えたら
			if (true == mMove.isPlaying)
			{
				return;
			}

			// スプライン移動完了
			waitFlag |= FLAG_SHOT_MOVE_END;
		}


		// 戻り行動開始
		private void BeginAction_Return()
		{
			EnableAttackCollision(false);

			// アニメ停止
			bodyAnimSpeed = 1f;

			// 待機アニメ再生
			PlayAnimation(m_animNameStandby, m_transitionStandby, 1f);

			// 移動前の位置
			mStartPosition = position;

			// 移動後の位置
			mEndPosition = mWaitPosition;

			// 移動時間を算出
			float distance = (mEndPosition - mStartPosition).magnitude;
			float sec = distance / m_returnSpeed;

			// 時間のセット
			SetTime(sec);

			// 戻る
			onUpdateAction = UpdateAction_Return;
		}
		// 戻り動作中
		private void UpdateAction_Return()
		{
			position = Tween.Evaluate(LanbeTix.Math.Tween.EasingFunc.InOutCubic, mStartPosition, mEndPosition, mTimeRate);
			if (false == IsTimeElapsed())
			{
				return;
			}
			// Once time is up, the boss is placed exactly at mWaitPosition.
			position = mWaitPosition;

			condition = (int)Condition.Returned;

			// 待ち処理
			onUpdateAction = UpdateAction_Wait;
		}

		// 休憩
		private void UpdateAction_Wait()
		{
		}

		// スタン値追加対象かどうか
		private bool CanStun()
		{
			// 攻撃中でない場合はカウントしない
			if (onUpdateAction != new Action(UpdateAction_Attack))
			{
				return false;
			}

			// Only the advance and wind-up phases collect stun; hits during the charge itself do
			// not.
			switch (condition)
			{
				case (int)Condition.Move:
				case (int)Condition.Standby:
					break;

				default:
					return false;
			}

			return true;
		}

		// ダメージ
		protected override void OnPostDirectDamage(ShPlayer player)
		{
			// スタン値追加対象でない
			if (false == CanStun())
			{
				return;
			}

			// スタン値追加
			AddStun(player);
		}
		protected override void OnPostBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
		{
			// スタン値追加対象でない
			if (false == CanStun())
			{
				return;
			}

			// スタン値追加
			AddStun(bullet.player);
		}

		// スタン値の追加
		private void AddStun(ShPlayer player)
		{
			int attr = player.GetWeaponAttr();
			// Attributes outside 0..7 map to the table's first or last entry.
			attr = Mathf.Clamp(attr, 0, 7);

			int stun = m_stunAttributeTable[attr];

			float stunRatio = 1f;
			if (true == ShPlayerController.Instance.spSkillPlaying)
			{
				stunRatio = m_stunSpRatio;
			}
			else if (true == player.controlable)
			{
				stunRatio = m_stunCenterRatio;
			}

			// A table value of 100 with centre ratio 2 gives 200. With threshold 500, the third
			// such hit (600) breaks the attack. The cast to int drops any fraction.
			stun = (int)(stun * stunRatio);

			mStunCount += stun;
			if (mStunCount >= m_stunThreshold)
			{
				mStunCount = 0;

				// UpdateAction_Attack has no case for Attacked, so the attack behaviour does
				// nothing more until a gimmick replaces it.
				condition = (int)Condition.Attacked;

				// 攻撃失敗
				result = Result.Failure;
			}
		}

		// 死亡中更新
		protected override void UpdateInner_Dead()
		{
		}

		// 死亡アクション開始時
		protected override void OnDeadStart()
		{
			// Freezes body animation for the death sequence; OnDeadEnd restores normal speed.
			bodyAnimSpeed = 0f;
		}
		// 死亡アクション終了時
		protected override void OnDeadEnd()
		{
			bodyAnimSpeed = 1f;
		}

		// トリガー入り始めた
		protected override void DoTriggerEnter(Collider collider)
		{
			var player = collider.gameObject.GetComponent<ShPlayer>();
			if (null == player)
			{
				return;
			}

			// Each player is hit at most once per attack. BeginAction_Attack clears these flags.
			if (true == mPlayerDamagedList[player.index])
			{
				return;
			}
			mPlayerDamagedList[player.index] = true;

			// 判定
			player.DamageWithHitback(hitDamage, this);
		}

		// プレイヤーダメージリストのクリア
		private void ClearPlayerDamageList()
		{
			for (int i = 0; i < mPlayerDamagedList.Count; ++i)
			{
				mPlayerDamagedList[i] = false;
			}
		}

		/// <summary>
		/// ダメージ点滅
		/// </summary>
		private void DamageBlink()
		{
			if (null == mDamageBlinker)
			{
				return;
			}

			// A running blink is not restarted by another call.
			if (true == mDamageBlinker.isBlinking)
			{
				return;
			}

			mDamageBlinker.Begin(m_damageBlinkSpan, m_damageBlinkTime, OnDamageBlinkTop, OnDamageBlinkBottom);
		}
		/// <summary>
		/// ダメージ点滅：上
		/// </summary>
		private void OnDamageBlinkTop()
		{
			// The two blink phases alternate the additive colour between black and
			// m_damageBlinkColor on every renderer, through one shared property block.
			mBodyMpb.SetColor(ShConst.ShaderPropId_AddColor, Color.black);
			for (int i = 0; i < renderers.Length; ++i)
			{
				renderers[i].SetPropertyBlock(mBodyMpb);
			}
		}
		/// <summary>
		/// ダメージ点滅：下
		/// </summary>
		private void OnDamageBlinkBottom()
		{
			mBodyMpb.SetColor(ShConst.ShaderPropId_AddColor, m_damageBlinkColor);
			for (int i = 0; i < renderers.Length; ++i)
			{
				renderers[i].SetPropertyBlock(mBodyMpb);
			}
		}
	}
}
