/*
 * Plays one of five movie layouts (battle start, win, lose, draw, turn), selected by the enum
 * value as an index, and polls for completion. InitializeFromLayout precomputes UV rects for five
 * turn-number images. Standby collects and hides the layouts named in mViewIdList. Play shows one
 * layout, sets up the turn images for Turn, and starts the root "in" animation. IsPlaying hides
 * and releases the layout once its probe child stops.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy.Pvp {
    public class GameMovieView : UIObject {

        public enum MovieId {
            BattleStart,
            Win,
            Lose,
            Draw,
            Turn
        }

        private MovieId mMovieId;
        private bool isPlaying = false;
        [SerializeField]
        private List<LanbeTix.Gfx.AbsoluteLayout> mUILayout;
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_uiTurn;
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_uiBase;
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_uiFinal;
        private LanbeTix.Gfx.AbsoluteLayout mPlayingLayout = null;
        private LanbeTix.Gfx.AbsoluteLayout mPlayingCheckLayout = null;

        private LanbeTix.Gfx.LayoutUGUIRuntime mRuntime = null;
        [SerializeField]
        private List<string> mViewIdList;

        /// <summary>
        /// Index i holds the UV rect of "mov_05_num_0(i+1)", so turn 0 maps to "mov_05_num_01".
        /// </summary>
        private Rect[] m_TurnImageUVs;

        public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan ) {

            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId( "root_mov_layout_root" ) as LanbeTix.Gfx.AbsoluteLayout;

            mRuntime = GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
            // Replaces the serialized list with an empty one, so only Standby fills it.
            mUILayout = new List<LanbeTix.Gfx.AbsoluteLayout>();
            // Initial capacity is the pattern length plus 8 characters.
            StringBuilder builder = new StringBuilder("mov_05_num_{0:D2}".Length + 8);
            m_TurnImageUVs = new Rect[5];
            for (int i = 0; i < m_TurnImageUVs.Length; ++i)
            {
                builder.Clear();
                builder.AppendFormat("mov_05_num_{0:D2}", i + 1);
                LanbeTix.Gfx.TexUVData uvData = uvMan.GetUVData(builder.ToString());
                m_TurnImageUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
            }

            return true;
        }

        public void Standby() {
            // Play indexes this list by casting MovieId, so mViewIdList must list the layouts in
            // enum order.
            for (int i = 0; i < mViewIdList.Count; ++i) {
                var movLayout = mRuntime.Layout.FindViewById(mViewIdList[i]) as LanbeTix.Gfx.AbsoluteLayout;
                mUILayout.Add(movLayout);
                movLayout.enabled = false;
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

        public void Play(MovieId _id, int _turn) {
            isPlaying = true;
            mMovieId = _id;

            for (int i = 0; i < mUILayout.Count; ++i) {
                mUILayout[i].enabled = false;
            }

            // For example, MovieId.Draw gives index 3.
            int id = (int)_id;
            mPlayingLayout = mUILayout[id];
            mPlayingLayout.enabled = true;
            if (_id == MovieId.Turn)
            {
                // Out-of-range turns fall back to 0. For example, _turn 7 shows the first number
                // image.
                if (_turn < 0 || _turn >= 5)
                {
                    _turn = 0;
                }
                // Turn index 4 is the final turn: the number and base images are hidden and the
                // final image is shown.
                bool isFinalTurn = (_turn == 4);
                if (null != m_uiTurn)
                {
                    // The UV rect is assigned even on the final turn, where the image is hidden.
                    m_uiTurn.uvRect = m_TurnImageUVs[_turn];
                    m_uiTurn.enabled = !isFinalTurn;
                }
                if (null != m_uiBase)
                {
                    m_uiBase.enabled = !isFinalTurn;
                }
                if (null != m_uiFinal)
                {
                    m_uiFinal.enabled = isFinalTurn;
                }
            }
            // The first child of the shown layout is the probe for completion.
            mPlayingCheckLayout = mPlayingLayout[0] as LanbeTix.Gfx.AbsoluteLayout;
            m_animInOutAbs.StartAllAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_START, LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END);
        }

        public bool IsPlaying() {
            if (isPlaying) {
                // After cleanup, this returns false until Play runs again.
                if (mPlayingCheckLayout.IsPlaying()) {
                    return true;
                }
                else {
                    mPlayingLayout.StopAllAnim();
                    mPlayingLayout.enabled = false;
                    mPlayingLayout = null;
                    mPlayingCheckLayout = null;

                    isPlaying = false;
                }
            }
            return false;
        }

        public void ForceStop()
        {
            // Jumps to the end label but leaves isPlaying set; only IsPlaying clears it.
            m_animInOutAbs.StartAllAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END, LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END);
        }
    }
}
