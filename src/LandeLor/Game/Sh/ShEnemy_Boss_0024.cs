/*
 * Runs a boss that switches between a child phase and a shot phase whenever the base class's
 * action table calls OnGimmick. During the shot phase, each frame advances three timers and pulses
 * the core colour. It also steps through a table of timed open and closed core modes and moves the
 * body through a table of relative offsets, and each table sets one bit of condition when it runs
 * out. Opening or closing the core sets the animator's ToOpen flag and the collider width. Each
 * hit's damage ratio depends on weapon type and core state, and it is reset to 1 after the hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;
using LanbeTix.Gfx;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 敵ボス.
	/// [0024]初戦ボス(倒せるやつ)
	/// </summary>
	public class ShEnemy_Boss_0024 : ShEnemyBossObject
	{
		/// <summary>
		/// Gimmick ids that OnGimmick receives from the action table's Gimmick entries;
		/// GIMMICK_ID_CHILD is also passed as the Child entry's first argument.
		/// </summary>
		const int GIMMICK_ID_CHILD = 0;

		const int GIMMICK_ID_SHOT = 1;

		/// <summary>
		/// Bits of condition: UpdateCoreAction sets COND_SHOT_END, UpdateMove sets COND_MOVE_END,
		/// and COND_ALL_END is both together (1 | 2 = 3).
		/// </summary>
		const int COND_SHOT_END = 1;

		const int COND_MOVE_END = 2;

		const int COND_ALL_END = 3;

		[SerializeField]
		float m_fadeCycle = 3.0f;

		[SerializeField]
		float m_fadeMax = 1.0f;

		[SerializeField]
		float m_fadeMin;

		[SerializeField]
		Vector3 m_startPosition = new Vector3(0.0f, -20.0f, -20.0f);

		[SerializeField]
		float m_damageBlinkTime = 1.0f;

		[SerializeField]
		float m_damageBlinkSpan = 0.2f;

		[SerializeField]
		Color m_damageBlinkAddColor;

		[SerializeField]
		float m_openCollisionWidth = 4.5f;

		[SerializeField]
		float m_closeCollisionWidth = 2.5f;

		/// <summary>
		/// Period in seconds of the core colour pulse; with the defaults, the open core pulses five
		/// times faster than the closed one.
		/// </summary>
		[SerializeField]
		float m_openFadeCycle = 1.0f;

		[SerializeField]
		float m_closeFadeCycle = 5.0f;

		/// <summary>
		/// Ratios indexed by weapon type minus one, so weapon type 1 reads entry 0.
		/// </summary>
		[SerializeField]
		float[] m_openDamageRatioTable;
		[SerializeField]
		float[] m_closeDamageRatioTable;

		public enum Mode
		{
			Close,
			Open,
		}

		[Serializable]
		public class CoreModeData
		{
			public Mode		mode;
			
			public float	time;
		}

		/// <summary>
		/// Played in order during the shot phase, each entry holding its mode for time seconds.
		/// </summary>
		[SerializeField]
		CoreModeData[] m_coreModeDataTable;

		int mCoreModeIndex;
		
		float mCoreModeTime;

		[Serializable]
		public class MoveData
		{
			public float time;

			public Vector3 offset;
		}

		/// <summary>
		/// Each entry's offset is added to the position where the previous entry ended, so offsets
		/// add up: (2,0,0) then (-2,0,0) returns the body to where it started.
		/// </summary>
		[SerializeField]
		MoveData[] m_moveDataTable;

		int mMoveIndex;
		
		float mMoveTime;
		
		Vector3 mStartPosition;

		Vector3 mMoveStartOffset;
		
		Vector3 mMoveTargetOffset;

		/// <summary>
		/// mCoreRenderer gets the colour pulse, and the body list gets the damage blink colour.
		/// </summary>
		Renderer mCoreRenderer;
		List<Renderer> mBodyRendererList;
		float mCurrentFadeTime;
		float mCurrentFadeCycle;
		int mCurrentGimmick;
		MaterialPropertyBlock mCoreMpb;
		MaterialPropertyBlock mBodyMpb;
		BlinkComponent mDamageBlinker;
		/// <summary>
		/// Last ToOpen value, reapplied after skill pauses, after unpausing and on re-enable.
		/// </summary>
		bool mCurrentToOpen;
		/// <summary>
		/// Normalized time saved in OnDisable so that OnEnable resumes the standby state from the
		/// same point.
		/// </summary>
		float mDisableAnimTime = 0f;
		
		 readonly ShEnemyBossObject.ActionData[] s_DeadActionDataTable =
		{
			ShEnemyBossObject.ActionData.DeadExplosion(),
			ShEnemyBossObject.ActionData.Wait(5.0f),
			ShEnemyBossObject.ActionData.Term(),
		};
		
		 /// <summary>
		 /// Counting from zero, index 2 is the child Gimmick entry that Jump(2) names; the shot
		 /// phase's ShotCondition entry is given COND_ALL_END, the bits set when both the core mode
		 /// table and the move table have finished.
		 /// </summary>
		 readonly ShEnemyBossObject.ActionData[] s_ActionDataTable =
		{
			ShEnemyBossObject.ActionData.InvincibleOFF(),
			ShEnemyBossObject.ActionData.Move(3.0f, new Vector3(0.0f, 0.0f, -9.0f), Tween.EasingFunc.OutQuint),
			ShEnemyBossObject.ActionData.Gimmick(GIMMICK_ID_CHILD),
			ShEnemyBossObject.ActionData.Child(GIMMICK_ID_CHILD, 7.0f),
			ShEnemyBossObject.ActionData.Wait_DestoryChild(),

			ShEnemyBossObject.ActionData.Gimmick(GIMMICK_ID_SHOT),
			ShEnemyBossObject.ActionData.ShotCondition(COND_ALL_END),

			ShEnemyBossObject.ActionData.Jump(2),
		};
		
		protected override ShEnemyBossObject.ActionData[] deadActionData
		{
			get { return s_DeadActionDataTable; }
		}

		protected override ShEnemyBossObject.ActionData[] actionData
		{
			get { return s_ActionDataTable; }
		}

		protected override Vector3 startPosition
		{
			get { return m_startPosition; }
		}

		public override void Create()
		{
			base.Create();
			
			onGimmick		= OnGimmick;

			mCoreMpb		= new MaterialPropertyBlock();
			mBodyMpb		= new MaterialPropertyBlock();
			mDamageBlinker	= GetComponent<BlinkComponent>();
			mBodyRendererList	= new List<Renderer>(16);
			// If several names contain "core_m", the last one becomes the core renderer and the
			// earlier ones are not added to the body list.
			for(int i=0;i<renderers.Length;i++)
			{
				if(renderers[i].name.Contains("core_m"))
				{
					mCoreRenderer	= renderers[i];
				}
				else
				{
					mBodyRendererList.Add(renderers[i]);
				}
			}
		}

		/// <summary>
		/// 行動開始前に一度だけ呼ばれるメソッド.
		/// </summary>
		protected override void DoBegin()
		{
			base.DoBegin();

			// This must come before ResetCoreMode, because ChangeCoreMode checks it and, in the
			// child phase, only closes the core without reading the table.
			mCurrentGimmick		= GIMMICK_ID_CHILD;

			mDamageBlinker.Clear();
			
			ResetCoreMode();

			finalDamageRatio	= 1.0f;
			
			// Set before ResetMove so that the move base captured there is the start position.
			transform.position	= m_startPosition;

			condition			= 0x00;

			// アニメも閉じたままに.
			SetBossAnimFlag( false );

			ResetMove();
		}

		void SetBossAnimFlag( bool flag )
		{
			if( null == bossAnimator ){ return; }
			
			bossAnimator.SetBool("ToOpen", flag );
			mCurrentToOpen	= flag;
			
			if( null == collision ){ return; }
			if( null == collision.enemyCollider ){ return; }
			// Only the x size changes, so the collider widens when the core opens and narrows when
			// it closes.
			BoxCollider collider	= (BoxCollider)collision.enemyCollider;
			if( null == (collider) ){ return; }
			
			Vector3 size = collider.size;
			if( flag )
			{
				size.x	= m_openCollisionWidth;
			}
			else
			{
				size.x	= m_closeCollisionWidth;
			}
			collider.size	= size;
		}
		
		void OnGimmick( int gimmickId )
		{
			mCurrentGimmick	= gimmickId;

			switch(gimmickId)
			{
			case GIMMICK_ID_CHILD:
				// The shot gimmick does not clear condition, so clearing it here gives each shot
				// phase a fresh start with neither end bit set.
				condition	= 0x00;
				SetBossAnimFlag( false );

				ResetFade( m_closeFadeCycle );
				break;

			case GIMMICK_ID_SHOT:
				// ResetMove takes the current position as the first entry's base, and
				// ResetCoreMode applies entry 0's mode.
				ResetMove();
				ResetCoreMode();

				// Replaces the fade cycle that ChangeCoreMode chose for entry 0, so every shot
				// phase starts pulsing at the open rate.
				ResetFade( m_openFadeCycle );

				break;
			}

		}
		
		void ResetFade( float cycle )
		{
			mCurrentFadeCycle	= cycle;
			mCurrentFadeTime	= 0.0f;
		}

		void ResetCoreMode()
		{
			mCoreModeIndex		= 0;
			mCoreModeTime		= 0.0f;

			ChangeCoreMode();
		}
		
		/// <summary>
		/// 生存状態の更新.
		/// </summary>
		protected override  void UpdateInner_Living()
		{		
			// Timers advance first, so the fade, core mode and move steps all see this frame's
			// time.
			UpdateTime();

			UpdateFadingCore();

			UpdateCoreAction();

			UpdateMove();
		}

		void OnEnable()
		{
			if( null == bossAnimator ){ return; }
			SetBossAnimFlag(mCurrentToOpen);
			bossAnimator.Play(mCurrentToOpen ? "standby" : "standby_def", 0, mDisableAnimTime);
		}

		void OnDisable()
		{
			if (null == bossAnimator) { return; }
			var animStateInfo = bossAnimator.GetCurrentAnimatorStateInfo(0);
			mDisableAnimTime = animStateInfo.normalizedTime;
		}

		/// <summary>
		/// 時間に関する値を更新する.
		/// </summary>
		void UpdateTime()
		{
			// While the player's special skill plays, all three timers stay frozen and only the
			// animator flag is reapplied.
			if( ShPlayerController.Instance.spSkillPlaying )
			{
				// スキル演出中は、時間を進めない.
				SetBossAnimFlag( mCurrentToOpen	);
				return;
			}
			
			mMoveTime			+= ShTimeBehaviour.deltaTime_PauseScale;
			mCoreModeTime		+= ShTimeBehaviour.deltaTime_PauseScale;
			mCurrentFadeTime	+= ShTimeBehaviour.deltaTime_PauseScale;
		}

		void ResetMove()
		{
			mMoveIndex			= 0;
			mMoveTime			= 0.0f;
			mStartPosition		= transform.position;

			mMoveStartOffset	= Vector3.zero;
			// Reads entry 0 directly, so m_moveDataTable needs at least one entry whenever
			// ResetMove runs.
			mMoveTargetOffset	= m_moveDataTable[0].offset;
		}
		
		void UpdateMove()
		{
			if( mCurrentGimmick != GIMMICK_ID_SHOT ){ return; }

			if( 0 >= m_moveDataTable.Length ){ return; }

			// Once COND_MOVE_END is set, the body stays still until the child gimmick clears
			// condition.
			if( COND_MOVE_END == (condition & COND_MOVE_END) ){ return; }

			MoveData current	= m_moveDataTable[mMoveIndex];

			// For an entry time of 2 and mMoveTime 0.5, ratio is 0.25, and InOutCubic eases the
			// offset along it.
			float ratio			= Mathf.Clamp01( mMoveTime / current.time );

			Vector3 offset		= Tween.Evaluate( Tween.EasingFunc.InOutCubic, mMoveStartOffset, mMoveTargetOffset, ratio );

			transform.position	= mStartPosition + offset;


			if( mMoveTime >= current.time )
			{
				// The finished entry's end position becomes the next base, and mMoveTime restarts
				// at zero, so any time past the entry's end is dropped.
				mStartPosition		= transform.position;

				mMoveTime			= 0.0f;
				mMoveIndex++;
				// After the last entry, the index wraps to 0 and the set bit stops any further
				// movement.
				if( mMoveIndex >= m_moveDataTable.Length )
				{
					condition		|= COND_MOVE_END;

					mMoveIndex		= 0;
				}


				mMoveStartOffset	= Vector3.zero;
				mMoveTargetOffset	= m_moveDataTable[mMoveIndex].offset;
			}
		}

		void UpdateCoreAction()
		{
			if( mCurrentGimmick != GIMMICK_ID_SHOT ){ return; }

			if( 0 >= m_coreModeDataTable.Length ){ return; }

			if( COND_SHOT_END == (condition & COND_SHOT_END) ){ return; }

			CoreModeData current	= m_coreModeDataTable[mCoreModeIndex];

			// At most one entry advances per frame.
			if( current.time > mCoreModeTime ){ return; }

			
			// 余った時間をキープして引く.
			mCoreModeTime	-= current.time;

			// For Close 2 s then Open 3 s, the core opens at mCoreModeTime 2.1 with 0.1 s already
			// counted, and once 3 more seconds pass COND_SHOT_END is set.
			mCoreModeIndex++;
			if( mCoreModeIndex >= m_coreModeDataTable.Length )
			{
				// The index stays on the last entry, so its mode stays in effect for the animator
				// and for SetDamageRatio.
				mCoreModeIndex		= m_coreModeDataTable.Length - 1;
				condition			|= COND_SHOT_END;
			}
			else
			{
				ChangeCoreMode();
			}
		}

		void ChangeCoreMode()
		{
			// In the child phase the core is closed, whatever the table says.
			if( GIMMICK_ID_CHILD == mCurrentGimmick )
			{
				SetBossAnimFlag( false	);
				ResetFade( m_closeFadeCycle );
				return;
			}


			CoreModeData current	= m_coreModeDataTable[mCoreModeIndex];

			if( Mode.Open == current.mode )
			{
				ResetFade( m_openFadeCycle );
	
				SetBossAnimFlag( true );
			}
			else
			{
				ResetFade( m_closeFadeCycle );
				
				SetBossAnimFlag( false );
			}
		}

		void UpdateFadingCore()
		{
			if( null == mCoreRenderer ){ return; }

			if( mCurrentFadeTime > mCurrentFadeCycle )
			{
				mCurrentFadeTime -= mCurrentFadeCycle;
			}

			// (sin(2π·t/cycle)+1)/2 stays within 0..1; for a 4 s cycle, t 0 gives 0.5, t 1 gives 1
			// and t 3 gives 0, and all three blend channels get the same value.
			float value = Mathf.Sin( mCurrentFadeTime/mCurrentFadeCycle * Mathf.PI*2.0f );

			value += 1.0f;
			value *= 0.5f;

			mCoreMpb.SetFloat( ShConst.ShaderPropId_BlendR, value );
			mCoreMpb.SetFloat( ShConst.ShaderPropId_BlendG, value );
			mCoreMpb.SetFloat( ShConst.ShaderPropId_BlendB, value );

			mCoreRenderer.SetPropertyBlock(mCoreMpb);
		}

		protected override void UpdateInner_Dead()
		{}

		/// <summary>
		/// 死亡開始時のコールバック.
		/// </summary>
		protected override void OnDeadStart()
		{
		}

		/// <summary>
		/// 死亡終了時のコールバック.
		/// </summary>
		protected override void OnDeadEnd()
		{}

		protected override void OnPreDirectDamage(ShPlayer player)
		{
			// Hits with no player use a plain ratio of 1.
			if( null == player )
			{
				finalDamageRatio	= 1.0f;
				return;
			}

			SetDamageRatio( player.weapon.weaponDB.weapon_type );
		}
		
		protected override void OnPostDirectDamage(ShPlayer player)
		{
			// そのフレームのみの効果なのでリセット
			finalDamageRatio			= 1.0f;
			SetOverrideDamageEfficiency(false, DamageEfficiency.Normal);
		}

		void SetDamageRatio( int weaponType )
		{
			// Starts at 1, so any path that skips the tables deals normal damage.
			finalDamageRatio	= 1.0f;

			// In the shot phase, an open core gives its table ratio plus a body blink, and a
			// closed core gives its ratio marked VeryBad. Outside the shot phase the ratio stays 1
			// but is also marked VeryBad.
			if( mCurrentGimmick == GIMMICK_ID_SHOT )
			{
				// Weapon types at or above the enum count keep ratio 1 with no override.
				if( weaponType < Utility.EnumCount<WeaponType>() )
				{
					weaponType		-= 1;

					CoreModeData current	= m_coreModeDataTable[mCoreModeIndex];
					if( Mode.Open == current.mode )
					{
						finalDamageRatio	= m_openDamageRatioTable[weaponType];
						DamageBlink();
					}
					else
					{
						finalDamageRatio	= m_closeDamageRatioTable[weaponType];
						SetOverrideDamageEfficiency(true, DamageEfficiency.VeryBad);
					}
				}
			}
			else
			{
				SetOverrideDamageEfficiency(true, DamageEfficiency.VeryBad);
			}
		}

		protected override void OnPreBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
		{
			if( null == bullet )
			{
				finalDamageRatio		= 1.0f;
				return;
			}
			SetDamageRatio( bullet.player.weapon.weaponDB.weapon_type ); 		}
		
		protected override void OnPostBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
		{
			// そのフレームのみの効果なのでリセット
			finalDamageRatio			= 1.0f;
			SetOverrideDamageEfficiency(false, DamageEfficiency.Normal);
		}
		
		void DamageBlink()
		{
			if( null == mDamageBlinker ){ return; }
			// A hit during a running blink does not restart it.
			if( mDamageBlinker.isBlinking ){ return; }
			mDamageBlinker.Begin( m_damageBlinkSpan, m_damageBlinkTime, OnDamageBlinkTop, OnDamageBlinkBottom );
		}
		
		/// <summary>
		/// Top resets the body add colour to black and Bottom applies m_damageBlinkAddColor, each
		/// written to every body renderer through one shared property block.
		/// </summary>
		void OnDamageBlinkTop()
		{
			mBodyMpb.SetColor( ShConst.ShaderPropId_AddColor, Color.black );
			for(int i=0;i<mBodyRendererList.Count;i++)
			{
				mBodyRendererList[i].SetPropertyBlock( mBodyMpb );
			}
		}

		void OnDamageBlinkBottom()
		{
			mBodyMpb.SetColor( ShConst.ShaderPropId_AddColor, m_damageBlinkAddColor );
			for(int i=0;i<mBodyRendererList.Count;i++)
			{
				mBodyRendererList[i].SetPropertyBlock( mBodyMpb );
			}
		}
		
		protected override void PauseAnimInner(bool paused)
		{
			if (paused)
			{
				bossAnimator.speed = 0.0f;
			}
			else
			{
				bossAnimator.speed = bodyAnimSpeed;
				SetBossAnimFlag( mCurrentToOpen );
			}
		}
	}
}
