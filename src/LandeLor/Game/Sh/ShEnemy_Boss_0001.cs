/*
 * Runs an animated boss from fixed living and dead step tables and keeps its Animator in step with
 * pausing and disabling. Each living update records the normalized time of the layer 0 state.
 * OnEnable replays "standby" from that time, so turning the object off and on resumes the clip
 * instead of restarting it. Pausing drops the Animator speed to 0, and unpausing restores
 * bodyAnimSpeed.
 */
using UnityEngine;

using LanbeTix;
using static LanbeTix.Math.Tween;

namespace LandeLor.Game.Sh
{
	public class ShEnemy_Boss_0001 : ShEnemyBossObject
	{
		float mDisableAnimTime;

		[SerializeField]
		Vector3 m_startPosition = new Vector3(0f, -20f, -20f);

		ActionData[] s_ActionDataTable =
		{
			// 攻撃用アニメ
			ActionData.InvincibleON(),
			ActionData.ShotAnimTime(0.0f, 1.6f),
			ActionData.ShotAnimTime(5.2f, 6.8f),
			ActionData.ShotAnimTime(10.5f, 11.0f),
			ActionData.TexColor(0f, new Color(0.3f, 0.3f, 0.3f, 1f), EasingFunc.OutQuint),
			ActionData.Move(3f, new Vector3(0f, -20f, 10f), EasingFunc.OutQuint),
			ActionData.Child(0, 7f),
			ActionData.Wait_DestoryChild(),
			ActionData.Wait_AnimTime(3.0f, 4.0f, 8.0f, 9.5f),
			ActionData.TexColor(0f, Color.white, EasingFunc.Liner),
			ActionData.Move(0f, new Vector3(0f, 0f, -8f), EasingFunc.Liner),
			ActionData.InvincibleOFF(),
			ActionData.Wait_Life(0.3f),
			ActionData.Wait_AnimTime(3.0f, 4.0f, 8.0f, 9.5f),

			ActionData.InvincibleON(),
			ActionData.TexColor(0f, new Color(0.3f, 0.3f, 0.3f, 1f), EasingFunc.OutQuint),
			ActionData.Move(0f, new Vector3(0f, -20f, 10f), EasingFunc.InOutQuart),
			ActionData.Jump(6),
		};

		ActionData[] s_DeadActionDataTable =
		{
			ActionData.AnimStop(),
			ActionData.DeadExplosion(),
			ActionData.Wait(3f),
			ActionData.Term(),
		};

		// Property
		protected override Vector3 startPosition { get { return m_startPosition; } }
		protected override ActionData[] deadActionData { get { return s_DeadActionDataTable; } }
		protected override ActionData[] actionData { get { return s_ActionDataTable; } }

		protected override void DoBegin()
		{
			// Set before base.DoBegin so the 0.8 speed is already in place while the base class
			// begins.
			bodyAnimSpeed = 0.8f;

			base.DoBegin();
		}

		protected override void UpdateInner_Living()
		{
			if(null == bossAnimator){
				return;
			}

			AnimatorStateInfo state = bossAnimator.GetCurrentAnimatorStateInfo (0);
			// Not updated during the dead phase, so a later OnEnable resumes from the last living
			// frame.
			mDisableAnimTime = state.normalizedTime;
		}

		protected override void UpdateInner_Dead()
		{
		}

		protected override void OnDeadStart()
		{
		}

		protected override void OnDeadEnd()
		{
		}

		protected override void PauseAnimInner(bool paused)
		{
			if(paused){
				bossAnimator.speed = 0f;
			}else{
				// Resumes at 0.8, not 1, keeping the slowed speed chosen in DoBegin.
				bossAnimator.speed = bodyAnimSpeed;
			}
		}

		void OnEnable()
		{
			if(null == bossAnimator){
				return;
			}

			bossAnimator.Play("standby", 0, mDisableAnimTime);
		}
	}
}
