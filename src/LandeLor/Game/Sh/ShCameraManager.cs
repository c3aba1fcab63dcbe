/*
 * Singleton that holds the battle background camera and the character camera, and moves the
 * character camera between a Game pose and a fixed Formation pose. Awake records the camera's
 * starting local pose as the Game pose. Each Update calls whichever handler mUpdateChara holds,
 * either idle or an eased 0.2 s move started by ChangeCharacterCamera. It then caches the camera's
 * inverse rotation and its back and up vectors. SetCharacterCamera instead snaps straight to the
 * pose and toggles culling mask bits, and the Look helpers turn other transforms toward the
 * character camera.
 */
using UnityEngine;
using LanbeTix;
using static LanbeTix.Math;
using System;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// カメラ設定.
	/// </summary>
    public class ShCameraManager : SingletonBehaviour<ShCameraManager> {

        /// <summary>
        /// バトル画面のバックのメインカメラ
        /// </summary>
        public Camera background;
        public Transform backgroundRootTform;


        /// <summary>
        /// キャラのカメラ
        /// </summary>
		[SerializeField]
        private Camera character;


        /// <summary>
        /// キャラの向き(
        /// ただし、カメラ遷移の動きが主体とならないよう、プレイ中は進行でなす回転などの前後左右移動には反映させない。
        /// フォーメーション画面などの時のみ向く方向の移動が入る。
        /// </summary>
        private Vector3 mCharacterBack;

        /// <summary>
        /// キャラの向き(
        /// ただし、カメラ遷移の動きが主体とならないよう、プレイ中は進行でなす回転などの前後左右移動には反映させない。
        /// フォーメーション画面などの時のみ向く方向の移動が入る。
        /// </summary>
        private Vector3 mCharacterUp;

        /// <summary>
        /// キャラのカメラ回転の逆クォータニオン
        /// </summary>
        public Quaternion inverseCharacterRotation { private set; get; }


        /// <summary>
        /// キャラカメラ回転更新delegate
        /// </summary>
        private Action mUpdateChara;
        /// <summary>
        /// Times the eased move; each ChangeCharacterCamera call restarts it.
        /// </summary>
        private ShTimer mMoveTimer;



		/// <summary>
		/// カメラ自身のカメラ情報を返す.
		/// </summary>
		public Camera characterCamara{
			get{return character;}
		}

		/// <summary>
		/// 背景用のカメラ
		/// </summary>
		public Camera backgroundCamera{
			get{return background;}
		}

        protected override void Awake()
        {
            base.Awake();

            mUpdateChara = UpdateChara_Idle;
            mMoveTimer = new ShTimer();

            // Captured once, before any mode change, so Game mode returns to the pose the camera
            // had in the scene.
            mCharaCameraGamePosition = character.transform.localPosition;
            mCharaCameraGameRotation = character.transform.localRotation;
        }

        private void Update()
        {
            // Runs before the caches below so that they reflect this frame's pose.
            mUpdateChara();

            inverseCharacterRotation = Quaternion.Inverse(character.transform.localRotation);
            mCharacterBack = character.transform.localRotation * Vector3.back;
            mCharacterUp = character.transform.localRotation * Vector3.up;
        }


        private void UpdateChara_Idle()
        {
        }
        private void UpdateChara_Move()
        {
            float rate = mMoveTimer.ElapsedRate01();
            // Easing out makes the move slow down as it nears the end pose.
            rate = Tween.EasingOutCubic(0f, 1f, rate);

            // Vector3.Slerp treats the points as vectors from the parent origin, so the path arcs
            // around that origin instead of running in a straight line.
            Vector3 move = Vector3.Slerp(mCharaCameraStartPosition, mCharaCameraEndPosition, rate);
            character.transform.localPosition = move;
            Quaternion qt = Quaternion.Slerp(mCharaCameraStartRotation, mCharaCameraEndRotation, rate);
            character.transform.localRotation = qt;
            // Once the timer has elapsed, the handler drops back to idle and leaves the camera at
            // the pose that the last rate produced.
            if (mMoveTimer.IsElapsed())
            {
                mUpdateChara = UpdateChara_Idle;
            }
        }

        /// <summary>
        /// ターゲットが中央寄りのキャラと向き合うように指定するUpVecotorにする
        /// </summary>
        public void LookCharacter(Transform target)
        {
            // LookAt points +Z at the camera; the 180° turn about the parent's Y axis, multiplied
            // on the left of the local rotation, then reverses the horizontal facing.
            target.LookAt(character.transform.position);
            var qt = Quaternion.AngleAxis(180f, Vector3.up);
            target.localRotation = qt * target.localRotation;
        }

        /// <summary>
        /// Y+を前にする
        /// </summary>
        public void LookCharacterYPlusForward(Transform target)
        {
            // A 90° turn about the parent's X axis is applied on top of the look-at rotation.
            Quaternion forwardQuaternion = Quaternion.AngleAxis(90f, Vector3.right);//z+をｙ＋を前にする.
            target.LookAt(character.transform.position);
            target.localRotation = forwardQuaternion * target.localRotation;
        }

        /// <summary>
        /// Y+を前にする
        /// </summary>
        public void LookCharacterYPlusForward(Transform target, Quaternion targetLocalRotation)
        {
            Quaternion forwardQuaternion = Quaternion.AngleAxis(90f, Vector3.right);//z+をｙ＋を前にする.
            target.LookAt(character.transform.position);
            // Same as the other overload, with targetLocalRotation applied outermost in parent
            // space.
            target.localRotation = targetLocalRotation * forwardQuaternion * target.localRotation;
        }

        /// <summary>
        /// キャラカメラの前方方向を返します
        /// </summary>
        public Vector3 GetCharacterForward()
        {
            return character.transform.forward;
        }

        public enum CharaCameraMode
        {
            Game,
            Formation,
        };

        /// <summary>
        /// キャラカメラモードを変更
        /// </summary>
        public void ChangeCharacterCamera(CharaCameraMode mode)
        {
            // The start pose is the current pose, so a change issued mid-move carries on from
            // where the camera is.
            mMoveTimer.Begin(0.2f);
            mUpdateChara = UpdateChara_Move;
            mCharaCameraMode = mode;

            mCharaCameraStartPosition = character.transform.localPosition;
            mCharaCameraStartRotation = character.transform.localRotation;
            switch (mode)
            {
            case CharaCameraMode.Formation:
                // The Formation target is the same fixed pose that SetCharacterCamera uses.
                mCharaCameraEndPosition = new Vector3(0f, 8f, -9f);
                mCharaCameraEndRotation = Quaternion.Euler(25f, 0f, 0f);
                break;
            case CharaCameraMode.Game:
            // Any mode not listed falls back to the Game pose.
            default:
                mCharaCameraEndPosition = mCharaCameraGamePosition;
                mCharaCameraEndRotation = mCharaCameraGameRotation;
                break;
            }
            return;
        }
        /// <summary>
        /// キャラのカメラモードを強制変更（変更されるタイミングはUpdate開始まで。つまりこのフレーム中に変更されるパラメータ設定はない。
        /// </summary>
        public void SetCharacterCamera(CharaCameraMode mode)
        {
            mCharaCameraMode = mode;
            // Cancels any running move, so it cannot overwrite the snapped pose.
            mUpdateChara = UpdateChara_Idle;

            switch (mode)
            {
            case CharaCameraMode.Formation:
                character.transform.localPosition = new Vector3(0f, 8f, -9f);
                character.transform.localRotation = Quaternion.Euler(25f, 0f, 0f);
                // Formation clears exactly the bits of this mask constant and Game sets them back;
                // the other bits are left as they are.
                character.cullingMask &= ~147456;//キャラと再現フォームオブジェはキャラカメラ被写体。
                break;
            case CharaCameraMode.Game:
            default:
                character.transform.localPosition = mCharaCameraGamePosition;
                character.transform.localRotation = mCharaCameraGameRotation;
                character.cullingMask |= 147456;
                break;
            }

            return;
        }


        /// <summary>
        /// 開始時のカメラのポジションとローテーそのんを覚えておく.
        /// </summary>
        private Vector3 mCharaCameraGamePosition;
        private Quaternion mCharaCameraGameRotation;
        private Vector3 mCharaCameraStartPosition;
        private Vector3 mCharaCameraEndPosition;
        private Quaternion mCharaCameraStartRotation;
        private Quaternion mCharaCameraEndRotation;
		private CharaCameraMode mCharaCameraMode;
    }
}
