/*
 * Animates a hit effect in two ways. A coroutine moves one view from a base position to a target
 * over mTime seconds, and separately the hit layout plays its "in" animation, which is tracked by
 * polling. InitializeFromLayout must run first, because it looks up the views. Co_Restart hides
 * the view and captures its transform, which Co_Move later reuses. Move resets the time step and
 * starts Co_Move. Skip enlarges the step so the running move ends on its next update. IsPlaying
 * must be polled to clear the playing state after Play.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.Pvp {
    public class GameHitEffectView : UIObject {

        /// <summary>
        /// Default step per update, about one sixtieth of a second; Move restores DT to this value.
        /// </summary>
        private const float cDEF_DT = 0.016666668f;

        LanbeTix.Gfx.ViewBase mViewBase = null;
        LanbeTix.Gfx.AbsoluteLayout mPlayingCheckLayout = null;
        LanbeTix.Gfx.AbsoluteLayout mHitAnimeLayout = null;
        LanbeTix.Gfx.LayoutUGUIRuntime mRuntime = null;

        /// <summary>
        /// Duration in seconds given to StartAnim; Skip also uses it as the step, so a single
        /// UpdateAnim covers the whole move.
        /// </summary>
        private float mTime = 0.5f;
        private float mRot = 0.0f;
        private float mScale = 1.0f;
        /// <summary>
        /// Step passed to UpdateAnim on each frame of Co_Move. With mTime 0.5 and the default step,
        /// the move takes about 30 frames.
        /// </summary>
        private float DT = 0.016666668f;

        private bool isPlaying
        {
            get;
            set;
        }
        
        private bool isMoving
        {
            get;
            set;
        }

        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {

            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_pvp_btl_common_hit_ef_layout_root") as LanbeTix.Gfx.AbsoluteLayout;
            mHitAnimeLayout = layout.FindViewByExId("root_pvp_btl_common_hit_ef_hit_ef") as LanbeTix.Gfx.AbsoluteLayout;
            
            mRuntime = GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();

            // Uses the same ex id as mHitAnimeLayout, so the moved view and the hit animation
            // layout are one node.
            mViewBase = layout.FindViewByExId("root_pvp_btl_common_hit_ef_hit_ef");
            
            return true;
        }

        public override System.Collections.IEnumerator Co_Restart() {

            AddRefreshCount();
            // The view is hidden first, then its current transform is captured as the animation
            // base.
            SetEnabled(false);
            InitializeAnimation();
            SubRefreshCount();
            
            yield break;
        }

        public override System.Collections.IEnumerator Co_Clear() {

            AddRefreshCount();
            SubRefreshCount();

            yield break;
        }

        public void SetEnabled(bool sw) {
            if (mViewBase != null) {
                mViewBase.enabled = sw;
            }
        }

        private LanbeTix.Gfx.ViewTransformData prevTransformData;

        public void InitializeAnimation() {
            if (mViewBase != null) {
                // Keeps the transform so Co_Move can restore its colour into the base data.
                prevTransformData = mViewBase.TransformData;
                mViewBase.viewAnimation.SetBase(mViewBase.TransformData);
            }
        }

        public bool IsMoving() {
            return isMoving;
        }

        public void Skip() {

            // This only affects a Co_Move that is already running; the next Move resets DT to the
            // default.
            DT = mTime;

        }

        private System.Collections.IEnumerator Co_Move(Vector2 _basePos, Vector2 _targetPos) {
            if (mViewBase == null) {
                yield break;
            }

            // Puts the hit layout on its wait label before the move starts.
            mHitAnimeLayout.StartAllAnimGoStop("st_wait");

            isMoving = true;

            // The animation type is switched to interpolation for the move and restored when the
            // loop ends.
            var prevType = mViewBase.AnimType;

            mViewBase.AnimType = LanbeTix.Gfx.ViewBase.EAnimType.interpolationAnim;
            LanbeTix.Gfx.ViewTransformData baseData = mViewBase.viewAnimation.Base;
            baseData.Pos = _basePos;
            mViewBase.SetAnimTargetPos(_targetPos.x, _targetPos.y);
            mViewBase.SetAnimTargetRot(mRot);
            mViewBase.SetAnimTargetScale(mScale, mScale);
            // Relies on InitializeAnimation having captured prevTransformData beforehand.
            baseData.Col = prevTransformData.Col;
            mViewBase.SetAnimTargetColAlpha(1.0f);
            mViewBase.StartAnim(mTime);

            // Each frame advances by the current DT, so a Skip between frames shortens the
            // remaining run.
            while(!mViewBase.viewAnimation.IsAnimEnd) {
                mViewBase.UpdateAnim(DT);
                yield return null;
            }

            mViewBase.AnimType = prevType;
            isMoving = false;

            yield break;
        }

        public void Move(Vector2 _basePos, Vector2 _targetPos) {
            DT = cDEF_DT;
            StartCoroutine(Co_Move(_basePos, _targetPos));
        }

        public void Play() {
            if (!isPlaying) {
                // The first child of the hit layout serves as the probe that tells when the "in"
                // animation has finished.
                mPlayingCheckLayout = mHitAnimeLayout[0] as LanbeTix.Gfx.AbsoluteLayout;
                mHitAnimeLayout.StartAllAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_START, LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END);

                isPlaying = true;
            }
        }

        public bool IsPlaying() {
            // On the first poll after the probe stops, this stops all animations, drops the probe
            // and returns false. Later polls return false until Play runs again.
            if(isPlaying && !mPlayingCheckLayout.IsPlaying() )
            {
                isPlaying = false;
                mHitAnimeLayout.StopAllAnim();
                mPlayingCheckLayout = null;
                return false;
            }
            return isPlaying;
        }

        public void ForceStop()
        {
            // Jumps to the end label but leaves isPlaying set; only IsPlaying clears it.
            mHitAnimeLayout.StartAllAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END, LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END);
        }
    }
}
