/*
 * Drives the PvP encounter banner that shows the command each side chose and, optionally, an
 * advantage or disadvantage situation. Layout initialization caches UV rectangles for one attack
 * label per command type, two situation labels and two line effects, using an empty rectangle for
 * any name the UV manager lacks. Play puts these UVs on the images and starts the root animation,
 * IsPlaying polls it until it stops, and ForceStop snaps it to its shown state.
 */
namespace LandeLor.Game.Dy.Pvp {
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
    using LanbeTix;
    using LanbeTix.Gfx;

	/// <summary> ゲーム進行画面制御クラス </summary>
	public class GameEncounterView : UIObject {
        /// <summary>
        /// Play uses two images: index 0 for the player's command and index 1 for the opponent's.
        /// </summary>
        [UnityEngine.SerializeField] private List<RawImageEx> m_uiAttackImage = null;   //	攻撃文字
        [UnityEngine.SerializeField] private RawImageEx m_uiSituationImage = null;   //	状況
        [UnityEngine.SerializeField] private RawImageEx m_uiSituationEffectImage = null;   //	状況
        [UnityEngine.SerializeField] private RawImageEx m_uiLineBaseImage = null;
        [UnityEngine.SerializeField] private RawImageEx m_uiLineEffectImage = null;
        [UnityEngine.SerializeField] private RawImageEx m_uiParticleImage = null;

        //	どれがどんな画像か、コードに持たせてんのはバグのネタだなー。
        private static string[] EFF_TEX_TBL = { "attack_txt_base_03_a", "attack_txt_base_03_b" };

        private UnityEngine.Rect[] m_AttackUVs = null;
        private UnityEngine.Rect[] m_AdvantageUVs = null;	//	有利不利
		private UnityEngine.Rect[] m_EffectUVs = null;


        AbsoluteLayout mPlayingCheckLayout;
		private bool isPlaying {get;set;}

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_1_encounter_layout_root") as AbsoluteLayout;

            //	UVの取得
            StringBuilder sb = new StringBuilder(30);
            // One UV per CommandType value; "{0:D2}" with i + 1 gives "attack_txt_01" for index 0,
            // so a command value indexes its own label.
            m_AttackUVs = new UnityEngine.Rect[System.Enum.GetNames(typeof(PvpConst.CommandType)).Length];
            string attack_txt = "attack_txt_{0:D2}";
            for (int i = 0; i < m_AttackUVs.Length; i++) {
                sb.Clear();
                sb.AppendFormat(attack_txt, i + 1);
                var uvData = uvMan.GetUVData(sb.ToString());
                if (uvData == null) {
                    m_AttackUVs[i] = new UnityEngine.Rect(0, 0, 0, 0);
                } else {
                    m_AttackUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
                }
            }
            // Holds "encounter_situation_01" and "encounter_situation_02" at indexes 0 and 1.
            m_AdvantageUVs = new UnityEngine.Rect[2];
            attack_txt = "encounter_situation_{0:D2}";
            for (int i = 0; i < m_AdvantageUVs.Length; i++) {
                sb.Clear();
                sb.AppendFormat(attack_txt, i + 1);
                var uvData = uvMan.GetUVData(sb.ToString());
                if (uvData == null) {
                    m_AdvantageUVs[i] = new UnityEngine.Rect(0, 0, 0, 0);
                } else {
                    m_AdvantageUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
                }
            }
			m_EffectUVs = new UnityEngine.Rect[2];
			for(int i=0;i<m_EffectUVs.Length;i++) {
				var uvData = uvMan.GetUVData(EFF_TEX_TBL[i].ToString());
				if(uvData == null) {
					m_EffectUVs[i] = new UnityEngine.Rect(0,0,0,0);
				}else {
					m_EffectUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
			}
            return true;
        }

        /// <summary>
        /// Nothing is rebuilt here; the refresh count is raised and lowered and the coroutine ends
        /// at once.
        /// </summary>
        public override IEnumerator Co_Restart() {
            AddRefreshCount();
        SubRefreshCount();
            yield break;
        }

        public override IEnumerator Co_Clear() {
            AddRefreshCount();
            SubRefreshCount();

            yield break;
        }

        /// <summary>
        /// Polls the node recorded by Play; the call that first sees it stopped clears the flag and
        /// reference and returns false.
        /// </summary>
        public bool IsPlaying() {
            if(isPlaying) {
                if(mPlayingCheckLayout.IsPlaying() == false) {
                    isPlaying = false;
                    mPlayingCheckLayout = null;
                }else {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// _advantage 1 or 2 shows the situation, line and particle images using UVs at index
        /// _advantage - 1, e.g. 2 uses "encounter_situation_02" and "attack_txt_base_03_b"; _myId
        /// and _emId index m_AttackUVs directly, so they must be valid command values.
        /// </summary>
        public void Play(int _myId,int _emId,int _advantage) {
			if(null != m_uiSituationImage) {
				bool isDisplay = true;
				// Zero, negative or values above 2 hide all five images and leave their previous
				// UVs in place.
				if(_advantage <= 0 || _advantage > 2) {
					isDisplay = false;
				} else {
					var uv = m_AdvantageUVs[_advantage - 1];
					m_uiSituationImage.uvRect = uv;
					m_uiSituationEffectImage.uvRect = uv;
					uv = m_EffectUVs[_advantage-1];
					m_uiLineBaseImage.uvRect = uv;
					m_uiLineEffectImage.uvRect = uv;
				}
				m_uiSituationImage.enabled = isDisplay;
				m_uiSituationEffectImage.enabled = isDisplay;
				m_uiLineBaseImage.enabled = isDisplay;
				m_uiLineEffectImage.enabled = isDisplay;
				m_uiParticleImage.enabled = isDisplay;

			}

            if (null != m_uiAttackImage) {
                List<int> ids = new List<int>();
                ids.Add(_myId);
                ids.Add(_emId );
                // m_uiAttackImage needs at least two entries.
                for (int i = 0; i < 2; i++) {
                    m_uiAttackImage[i].enabled = true;

                    m_uiAttackImage[i].uvRect = m_AttackUVs[ids[i]];
                }

                isPlaying = true;
                // Playing state and the poll target are set only when attack images exist; without
                // them IsPlaying stays false.
                mPlayingCheckLayout = m_animInOutAbs[0] as AbsoluteLayout;
                m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_SHOW_LABEL);
            }
        }

		/// <summary>
		/// Starts and stops every root animation at the shown label so the banner snaps to its
		/// shown state; isPlaying stays set until IsPlaying next polls.
		/// </summary>
		public void ForceStop() {
			m_animInOutAbs.StartAllAnimGoStop(ANIM_ST_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
		}
	}
}
