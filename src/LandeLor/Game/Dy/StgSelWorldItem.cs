/*
 * Shows one world entry in the stage select list, made of a title image picked by eventID and
 * world index and a digit display of that index. When its StgSelWorldItemBtnParts button is
 * decided, OnClick_World passes the world index to the OnClickWorld callback. Co_Clear removes the
 * loaded image.
 */
using System;
using System.Collections;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	public class StgSelWorldItem : UIObject {
		public System.Action<int> OnClickWorld { get; set; }

		[UnityEngine.SerializeField]
		private LoadImageIcon m_uiImage;

		[UnityEngine.SerializeField]
		private ManualNumberDigit m_uiNumber;

		[UnityEngine.SerializeField]
		private StgSelWorldItemBtnParts m_btnParts;

		public int eventID;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_stage_select_world_sclobj_list") as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Clear() {
			this.AddRefreshCount();

			m_uiImage.RemoveImage();

			this.SubRefreshCount();
			yield break;
		}

		public LandeLor.Net.NetBattleGetWorld.WorldData worldData { get; set; }

		public int worldIndex {
			get {
				// When no world data is set, the index is 0, and that 0 is what the image, the
				// number and the click callback all use.
				return this.worldData != null ? this.worldData.index : 0;
			}
		}

		public void UpdateDisplay() {
			if (m_uiImage != null) {
				// The title texture is picked by both eventID and world index, so eventID must be
				// set before this call.
				m_uiImage.SetImage(TextureLoader.TextureType.QuestTitle, this.eventID, this.worldIndex);
			}

			if (m_uiNumber != null) {
				m_uiNumber.SetNumber(this.worldIndex, false);
			}
		}

		public void ResetButton() {
			if (m_btnParts != null) {
				// Puts the button back to its off idle state.
				m_btnParts.ForceOffIdle();
			}
		}

		public void OnClick_World() {
			if (this.OnClickWorld != null) {
				this.OnClickWorld(this.worldIndex);
			}
		}
	} // class StgSelWorldItem
} // namespace LandeLor.Game.Dy
