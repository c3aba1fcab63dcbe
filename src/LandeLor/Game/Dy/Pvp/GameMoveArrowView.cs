/*
 * Shows one of several direction-arrow layouts, chosen by index, and plays the shared root "in"
 * animation. Standby collects and hides the layouts named in mViewIdList. SetupMovie selects one
 * layout and collects its arrow views. Play shows it and starts the animation. IsPlaying polls for
 * the end and calls Clear, which resets the state. The calls must come in that order after
 * InitializeFromLayout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy.Pvp {
    public class GameMoveArrowView : UIObject {

        [SerializeField]
        private List<LanbeTix.Gfx.AbsoluteLayout> mUILayout;
        [SerializeField]
        private List<string> mViewIdList;

        private int mMovieId = -1;

        private bool isPlaying = false;

        private LanbeTix.Gfx.AbsoluteLayout mPlayingLayout = null;
        private LanbeTix.Gfx.AbsoluteLayout mPlayingCheckLayout = null;

        private LanbeTix.Gfx.LayoutUGUIRuntime mRuntime = null;

        private List<LanbeTix.Gfx.ViewBase> mView = new List<LanbeTix.Gfx.ViewBase>();

        public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan ) {

            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId( "root_mov_arrow_layout_root" ) as LanbeTix.Gfx.AbsoluteLayout;

            mRuntime = GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
            // Replaces the serialized list with an empty one, so only Standby fills it.
            mUILayout = new List<LanbeTix.Gfx.AbsoluteLayout>();

            return true;
        }

        public void Standby() {
            // Each layout's index matches its position in mViewIdList. Calling this twice appends
            // duplicates.
            for (int i = 0; i < mViewIdList.Count; ++i) {
                var arrowLayout = mRuntime.Layout.FindViewById(mViewIdList[i]) as LanbeTix.Gfx.AbsoluteLayout;
                mUILayout.Add(arrowLayout);
                arrowLayout.enabled = false;
            }
        }

        public override System.Collections.IEnumerator Co_Restart() {
            AddRefreshCount();
            SubRefreshCount();
            yield break;
        }

        public override System.Collections.IEnumerator Co_Clear() {
            AddRefreshCount();
            SubRefreshCount();
            yield break;
        }
        public LanbeTix.Gfx.ViewBase GetViewBase(int _index) {
            // Returns null past the end, for example after Clear has emptied mView.
            if (_index < mView.Count) {
                return mView[_index];
            }
            return null;
        }

        public void SetupMovie(int _id) {

            mMovieId = _id;

            for (int i = 0; i < mUILayout.Count; ++i) {
                mUILayout[i].enabled = false;
            }

            int id = _id;
            // The views are appended and mView is not emptied here, so a second SetupMovie without
            // Clear leaves the older views at indices 0 and 1. For _id 3 the ex ids are
            // "mov_arrow_03_arrow_01" and "mov_arrow_03_arrow_02".
            mPlayingLayout = mUILayout[id];

            //移動方向を示す矢印Viewの取得(最大2個)
            mView.Add(mRuntime.Layout.FindViewByExId(string.Format("mov_arrow_{0:D2}_arrow_01", mMovieId)));
            mView.Add(mRuntime.Layout.FindViewByExId(string.Format("mov_arrow_{0:D2}_arrow_02", mMovieId)));
        }

        public void Play() {
            // Does nothing until SetupMovie has run since the last Clear.
            if (mMovieId < 0) {
                return;
            }

            isPlaying = true;
            mPlayingLayout.enabled = true;
            // The first child of the selected layout is the probe for completion.
            mPlayingCheckLayout = mPlayingLayout[0] as LanbeTix.Gfx.AbsoluteLayout;
            // The animation runs on the root, not only on the selected layout.
            m_animInOutAbs.StartAllAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_START, LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END);
        }

        public void Clear() {
            if (mPlayingLayout != null) {
                mPlayingLayout.enabled = false;
                mPlayingLayout = null;
            }
            if (mPlayingCheckLayout != null)
            {
                mPlayingCheckLayout = null;
            }
            isPlaying = false;
            mMovieId = -1;
            mView.Clear();
        }

        public bool IsPlaying() {
            if (isPlaying) {
                if (mPlayingCheckLayout.IsPlaying()) {
                    return true;
                }
                else {
                    // Clearing also empties mView, so GetViewBase returns null once playback is
                    // seen to end.
                    Clear();
                }
            }
            return false;
        }

        public void Skip() {
            // Jumps the root to its end label without resetting state; a later IsPlaying poll
            // handles cleanup.
            m_animInOutAbs.StartAllAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END, LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END);
        }

        public void ForceStop()
        {
            // Puts the root on its wait label and stops it, then resets all state at once.
            m_animInOutAbs.StartAllAnimGoStop("st_wait");
            m_animInOutAbs.StopAllAnim();
            Clear();
        }
    }
}
