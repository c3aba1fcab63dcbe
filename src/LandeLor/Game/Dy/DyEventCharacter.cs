/*
 * Event character that turns its whole body toward a look target by rotating its transform,
 * instead of turning a neck. The look-at methods only set flags and targets; Update runs
 * UpdateRotate each frame, which rotates toward the target while looking and otherwise back toward
 * the move object's target rotation. Setup(model) must come before animator use, since m_animator
 * reads the model's body animator and the base Setup builds the motion controller from it. Unload
 * releases the asset stored under Hash when it is nonzero before the base destroys the object.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ダイナミックイベントキャラクタクラス
	/// </summary>
	public class DyEventCharacter : DyPlayerBase
	{
		//---------------------------------------------
		// メンバ変数.
		//---------------------------------------------
		EventCharacterModel m_model;
		Transform m_lookAtTrans;
		Vector3 m_lookAtPos;
		/// <summary>
		/// Gates UpdateRotate; cleared when the target angle is reached, unless a transform is
		/// being tracked.
		/// </summary>
		bool m_isRotBusy;
		bool m_isLookAt;

		//---------------------------------------------
		// プロパティ.
		//---------------------------------------------
		public EventCharacterModel Model
		{
			get { return m_model; }
		}

		/// <summary>
		/// Only Unload reads this; 0 means there is no asset to release.
		/// </summary>
		public int Hash { private get; set; }


		protected override Animator m_animator
		{
			get { return m_model.bodyAnimator; }
		}

		//---------------------------------------------
		// メソッド
		//---------------------------------------------
        public void SetBodyAnimator(RuntimeAnimatorController runtimeAnimator)
        {
            Animator animator = m_model.bodyAnimator;
            animator.runtimeAnimatorController = runtimeAnimator;
        }		

		public override Vector3 GetLookAtTargetPosition ()
		{
			return Trans.position;
		}

		public override Vector3 GetFukidashiBasePosition ()
		{
			return Trans.position;
		}

		public override void Unload()
		{
			if (Hash != 0)
            {
                SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Unload(Hash, true);
            }

            base.Unload();
		}

        //---------------------------------------------
        // ゲーム固有プライベートメソッド
        //---------------------------------------------
        void Update()
        {
            UpdateRotate();
        }

		/// <summary>
		/// シーンから設定します。
		/// </summary>
		public void Setup(EventCharacterModel model)
		{
            m_model = model;
			Setup();
		}

		/// <summary>
		/// 指定座標を注視する。
		/// </summary>
		public override void LookAtPosition( Vector3 target )
		{
			m_isLookAt = true;
			m_lookAtPos = target;
			// Clearing the transform makes UpdateRotate use the fixed position and lets rotation
			// stop once aligned.
			m_lookAtTrans = null;
			
			m_isRotBusy = true;
		}

		/// <summary>
		/// 指定のオブジェクトを注視する。
		/// </summary>
		public override void StartLookAtTransform ( Transform target )
		{
			m_isLookAt = true;
			// m_lookAtPos is left as it was but is ignored while a transform is set.
			m_lookAtTrans = target;
			
			m_isRotBusy = true;
		}
		
		/// <summary>
		/// 注視をやめる.
		/// </summary>
		public override void ClearLookAt()
		{
			// 戻り開始
			m_isLookAt = false;
			m_lookAtTrans = null;
			
			m_isRotBusy = true;
		}
		
		/// <summary>
		/// 初期状態にリセット.
		/// </summary>
		public override void ResetLookAt()
		{
			// 移動先の方向に向くように即リセット
			Locate(m_move.TargetPos, m_move.TargetRot );
			
			ClearLookAt();
			// Locate has already applied the target rotation, so the return rotation that
			// ClearLookAt would start is switched off.
			m_isRotBusy = false;
		}
		
		/// <summary>
		/// 回転更新
		/// </summary>
		void UpdateRotate()
		{
			if ( m_isRotBusy == false ) return;

			
			// 指定時間内に目的角度に着くようにする
			Quaternion rot;
			if ( m_isLookAt == true )
			{
				Vector3 lookAt;
				if ( m_lookAtTrans != null )
				{
					lookAt = m_lookAtTrans.position;
				}
				else
				{
					lookAt = m_lookAtPos;
				}
				Vector3 interval = lookAt - Trans.position;
				// The vertical part of the offset is kept, so the body pitches toward targets
				// above or below it.
				rot = Quaternion.LookRotation(interval);
			}
			else
			{
				rot = m_move.TargetRot;
			}

			float angle = Quaternion.Angle( Trans.rotation, rot );

			if ( angle > 0.0f )
			{
				// The factor is 360·dt/angle, about 360 degrees per second whatever the remaining
				// angle: with angle 90 and dt 1/60 it is about 0.067, turning roughly 6 degrees
				// this frame. Quaternion.Lerp clamps the factor to 1, so a step larger than the
				// remaining angle lands on the target.
				float lerpSpeed = (360.0f * TimeWrapper.deltaTime) / angle;
				
				Trans.rotation = Quaternion.Lerp(Trans.rotation, rot, lerpSpeed);
			}
			else
			{
				// While a transform is tracked, rotation stays active even when aligned, because
				// the target can move.
				if ( m_lookAtTrans == null )
				{
					m_isRotBusy = false;
				}
			}
		}
	}
}
