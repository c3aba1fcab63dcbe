/*
 * Drives one button on the stage select view, whose inspector-set part type decides two things:
 * which textures InitializeFromLayout prepares, and which StgSelView handler runs when the button
 * state moves from Off to OffIdle. The difficulty button uses the on and off images for its
 * difficulty. The show-mode button cycles between two modes, and its image is switched using UV
 * rects cached at initialization.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	public class StgSelViewBtnParts : AnimButtonBaseEx {
		public enum PartsType {
			Illegal,
			Difficulty,
			ShowMode,
			BackWorldSelect,
		}

		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;

		[SerializeField]
		private DyConst.DifficultyType m_difficulty;

		private StgSelConst.ShowMode m_showMode;

		[SerializeField]
		private StgSelView m_root;

		[SerializeField]
		private RawImageEx m_image;

		[SerializeField]
		private RawImageEx m_imageOff;

		private Rect[] m_showModeUVs;

		public PartsType partsType {
			get {
				return m_partsType;
			}
		}

		public DyConst.DifficultyType difficulty {
			get {
				return m_difficulty;
			}
		}

		/// <summary>
		/// The setter swaps the image through ReplaceShowModeTex. That call does nothing until
		/// InitializeFromLayout has filled the UV cache, so a mode set earlier does not show.
		/// </summary>
		public StgSelConst.ShowMode showMode {
			get { return m_showMode; }
			set {
				m_showMode = value;
				this.ReplaceShowModeTex();
			}
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			switch (m_partsType) {
				case PartsType.Difficulty:
					if (m_image != null) {
						// The texture number is the difficulty plus one, padded to two digits. For
						// example, difficulty 0 gives "_01_on" and difficulty 2 gives "_03_on".
						string tex = string.Format("stg_sel_btn_defficulty_{0:D2}_on", (int)(m_difficulty + 1));
						TexUVData uv = uvMan.GetUVData(tex);
						m_image.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uv);
					}
					if (m_imageOff != null) {
						string tex = string.Format("stg_sel_btn_defficulty_{0:D2}_off", (int)(m_difficulty + 1));
						TexUVData uv = uvMan.GetUVData(tex);
						m_imageOff.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uv);
					}
					break;
				case PartsType.ShowMode:
					// 初期化以外では更新しない
					m_showModeUVs = new Rect[2];
					for (int i = 0; i < m_showModeUVs.Length; ++i) {
						string tex = string.Format("stg_sel_btn_kirikae_txt_{0:D2}", i + 1);
						TexUVData uv = uvMan.GetUVData(tex);
						m_showModeUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
					}
					break;
			}

			return true;
		}

		public void ForceDecideIdle() {
			if (m_absLyt != null) {
				// Uses the same label to start and stop, which leaves the button posed in its
				// decided frame.
				m_absLyt.StartSiblingAnimGoStop("st_bot_decide", "st_bot_decide");
			}
		}

		protected override void CallbackChangeState(State preState, State nextState) {
			// The button counts as decided on the Off to OffIdle transition.
			if (preState == State.Off && nextState == State.OffIdle) {
				this.CallbackDecide();
			}
		}

		private void CallbackDecide() {
			if (m_root == null) {
				return;
			}

			switch (m_partsType) {
				case PartsType.Difficulty:
					m_root.OnClick_Difficulty((int)this.difficulty);
					break;
				case PartsType.ShowMode:
					// The mode is advanced and the image swapped before the root is told, so
					// StgSelView receives the new mode.
					this.CountUpShowMode();
					this.ReplaceShowModeTex();
					m_root.OnClick_ShowMode(m_showMode);
					break;
				case PartsType.BackWorldSelect:
					m_root.OnClick_BackWorldSelect();
					break;
			}
		}

		private void CountUpShowMode() {
			// Wraps after two modes. Mode 0 goes to 1, and 1 goes to 2, which is past 1 and
			// becomes 0.
			int nextIndex = (int)m_showMode + 1;
			if (1 < nextIndex) {
				nextIndex = 0;
			}

			m_showMode = (StgSelConst.ShowMode)nextIndex;
		}

		private void ReplaceShowModeTex() {
			if (m_image == null) {
				return;
			}

			if (m_showModeUVs == null) {
				return;
			}

			// The mode value indexes the two-entry cache built in InitializeFromLayout.
			m_image.uvRect = m_showModeUVs[(int)m_showMode];
		}
	} // class StgSelViewBtnParts

} // namespace LandeLor.Game.Dy
