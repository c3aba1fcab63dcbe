/*
 * A pooled screen-space marker that follows either an enemy or an enemy bullet, spinning and
 * tinting its child images every frame. Play binds the target and swaps in two delegates, a
 * release check and a position getter, and restarts the "start" animator state. Each frame, Update
 * runs the release check first. If the check freed the marker, nothing else runs, so the position
 * getter is only read while a target is bound. mUpdate is a small state delegate. Hide moves it to
 * a 0.75 second countdown that frees the marker back to the pool.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Common;


namespace LandeLor.Game.Sh
{
    public class ShUILockOn : PoolObject
    {
        private RectTransform mRectTform;

        private ShDemoTimer mTimer;

        /// <summary>
        /// Per-frame state step: Update_Idle, Update_Play or Update_Hide.
        /// </summary>
        private Action mUpdate;

        private Animator mAnimator;
        /// <summary>
        /// Hash of the "start" animator state, computed once in Create and replayed by both Play
        /// overloads.
        /// </summary>
        private int mAnimStateHash;

        private Image[] mImages;

        /// <summary>
        /// Returns true when the marker has been freed or has nothing to track, which tells Update
        /// to stop for this frame. Until Play runs, the idle version always returns true, so the
        /// unset position getter is never called.
        /// </summary>
        private Func<bool> mCheckFree;
        private Func<Vector3> mGetPosition;

        /// <summary>
        /// Seconds left before Hide frees the marker.
        /// </summary>
        private float mHideTime;

        public Color color = Color.white;

        /// <summary>
        /// Accumulated spin angle in degrees, kept inside 0 to 360 by UpdateRotation.
        /// </summary>
        private float mAngle;
        /// <summary>
        /// Multiplied by ShTimeBehaviour.deltaTime_Pause each frame; at the default 180, one unit
        /// of that delta turns the marker half a revolution.
        /// </summary>
        public float rotation = 180;
        #region property

        public ShEnemyObject enemy { get; private set; }

        public ShBulletObjectEnemy bullet { get; private set; }

        #endregion

        #region PoolObject

        public override void Create()
        {
            base.Create();

            mAnimator = GetComponent<Animator>();

            mRectTform = GetComponent<RectTransform>();

            mTimer = new ShDemoTimer();

            mUpdate = Update_Idle;

            // Passing true includes inactive children, so images that are hidden now still receive
            // the tint later.
            mImages = GetComponentsInChildren<Image>(true);

            mAnimStateHash = Animator.StringToHash("start");
            mCheckFree = CheckFree_Idle;
        }

        public override void Alloc()
        {
            base.Alloc();

            gameObject.SetActive(true);

            enemy = null;
        }

        public override void Free()
        {
            base.Free();

            gameObject.SetActive(false);

            enemy = null;
            // Returning to idle means a reused marker does not continue an old Hide countdown.
            mUpdate = Update_Idle;
        }

        #endregion

        #region Unity

        private void Update()
        {
            //位置
            if (mCheckFree.Invoke()) { return; }
            // The release check above has already run, so the bound target is still present when
            // its position is read here.
            UpdatePosition();
            mUpdate.Invoke();
            UpdateColor();    //色
            UpdateRotation(); //回転
        }

        #endregion
        #region private function

        private bool CheckFree_Idle()
        {
            return true;
        }

        //負荷を軽くするための分岐
        private bool CheckFree_Enemy()
        {
            //解放チェック
            if (null == enemy)
            {
                // A missing enemy and a dead enemy both free the marker and return true, so Update
                // skips the rest of the frame.
                Free();
                return true;
            }
            if (enemy.isDead)
            {
                Free();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Frees the marker when no bullet is bound, when its health is empty, or when its use flag
        /// is false; any one of these is enough.
        /// </summary>
        private bool CheckFree_Bullet()
        {
            //解放チェック
            if (null == bullet)
            {
                Free();
                return true;
            }
            if (bullet.isHealthEmpty)
            {
                Free();
                return true;
            }
            if (false== bullet.use)
            {
                Free();
                return true;
            }
            return false;
        }

        private Vector3 GetPosition_Enemy()
        {
            return enemy.position;
        }

        private Vector3 GetPosition_Bullet()
        {
            return bullet.position;
        }

        /// <summary>
        /// Drops back to idle once mTimer reports that it has elapsed.
        /// </summary>
        private void Update_Play()
        {
            if (mTimer.IsElapsed())
            {
                mUpdate = Update_Idle;
            }
        }

        private void Update_Idle()
        {
            //何もしない状態
        }

        private void Update_Hide()
        {
            // Counts down with the pause-scaled delta; at 1/60 s per frame, 0.75 s runs out after
            // about 45 frames.
            mHideTime -= ShTimeBehaviour.deltaTime_PauseScale;
            if (0.0f >= mHideTime)
            {
                Free();
                mUpdate = Update_Idle;
            }
        }

        private void UpdateColor()
        {
            foreach (var image in mImages)
            {
                image.color = color;
            }
        }

        private void UpdatePosition()
        {
            Vector3 position;
            // Projects the target's world position through the character camera into screen
            // pixels, which then become the RectTransform's position.
            position = ShCameraManager.Instance.characterCamara.WorldToScreenPoint(mGetPosition());

            mRectTform.position = position;
        }

        private void UpdateRotation()
        {
            mAngle += rotation * ShTimeBehaviour.deltaTime_Pause;
            // LanbeTix.Math.Repeat keeps the angle inside 0 to 360 so it does not grow without
            // bound.
            mAngle = LanbeTix.Math.Repeat(mAngle, 0f, 360f);
            // Rotating about Vector3.forward spins the marker in the screen plane.
            mRectTform.localRotation = Quaternion.AngleAxis(mAngle, Vector3.forward);
        }

        #endregion

        #region public function

        public void Play(ShEnemyObject target)
        {
            enemy = target;
            mCheckFree = CheckFree_Enemy;
            mGetPosition = GetPosition_Enemy;
            mAnimator.Play(mAnimStateHash);
        }

        /// <summary>
        /// Mirrors the enemy overload, but for a bullet. The bullet-specific release check also
        /// looks at health and the use flag.
        /// </summary>
        public void Play(ShBulletObjectEnemy target)
        {
            bullet = target;
            mCheckFree = CheckFree_Bullet;
            mGetPosition = GetPosition_Bullet;
            mAnimator.Play(mAnimStateHash);
        }

        /// <summary>
        /// The marker keeps tracking during the 0.75 s; the release check can still free it sooner
        /// if the target goes away.
        /// </summary>
        public void Hide()
        {
            mHideTime = 0.75f;
            mUpdate = Update_Hide;
        }

        #endregion
    }
}
